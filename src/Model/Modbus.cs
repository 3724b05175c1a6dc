/*
 * Runs a Modbus session over an IIo with three worker threads that Connect starts and Disconnect
 * aborts. Send wraps a request in a message, queues it and awaits its final status. The send
 * thread waits for a free slot among TransactionNum outstanding messages, arms the timeout,
 * records the message as sent and writes it. The receive thread reads single bytes, offers the
 * growing frame to each sent message and completes the first that decides. The idle thread wakes
 * the receiver when input waits with nothing outstanding, so observe messages can match
 * unsolicited frames.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Communicator.Model.Io;
using Communicator.Model.Message;
using Communicator.Model.Message.Constants;
using Communicator.Util;

namespace Communicator.Model
{
    public abstract class Modbus : IModbus,IObserve, IDisposable
    {
        /// <summary>
        /// How many written messages may await replies at once; WaitTransaction holds the send
        /// thread at this count.
        /// </summary>
        public abstract int TransactionNum { get; set; }
        protected Status _status;
        protected readonly IIo _io;
        protected int _transactionNum;
        /// <summary>
        /// _sendSync signals a queued message, _sentSync wakes the receiver (sent message, failed
        /// write or idle input), and _cmplSync signals a finished transaction that frees a slot.
        /// </summary>
        private readonly AutoResetEvent _sendSync=new AutoResetEvent(false);
        private readonly AutoResetEvent _sentSync=new AutoResetEvent(false);
        private readonly AutoResetEvent _cmplSync=new AutoResetEvent(false);
        /// <summary>
        /// _sendQueue holds messages not yet written and _sentList those written and awaiting a
        /// reply, in send order; each is locked on itself, and Init replaces both on every connect.
        /// </summary>
        private ConcurrentQueue<IMessage> _sendQueue;
        private List<IMessage> _sentList;
        /// <summary>
        /// Observe messages are reused, not consumed: after each frame they are reset to BUSY.
        /// </summary>
        private readonly ConcurrentBag<IMessage> _observeList; 
        private enum MessageType {ADU,PDU}
        private Thread _threadSend;
        private Thread _threadReceive;
        private Thread _threadIdle;

        private readonly bool _idleSleep;


        private bool _disposed;

        private bool _observeMode;
        /// <summary>
        /// True while the receive thread is collecting a frame, or once the idle thread has woken
        /// it; it keeps the idle thread from signalling again meanwhile.
        /// </summary>
        private bool _receiveActive;
        protected abstract IMessage MakeMessagePdu(byte slaveAddr,IRequest req,IResponse res);
        protected abstract IMessage MakeMessageAdu(IRequest req,IResponse res);
        public byte SlaveAddr { get; set; }
        public int Timeout { get; set; }
        public int SendInterval { get; set; }
        /// <summary>
        /// Fewest bytes a complete reply can have; frames are parsed only from this count on.
        /// </summary>
        protected virtual int ExpAduLengthMin{get;}

        private event EventHandler<IMessage> _messageChanged;

        /// <summary>
        /// Timeout defaults to ten seconds, as StartTimer takes milliseconds. The idle-sleep flag
        /// is read once here, so changing DEBUG_IDLESLEEP later does not affect this instance.
        /// </summary>
        protected Modbus(IIo io)
        {
            this._transactionNum = 1;
            this.SlaveAddr = 1;
            this.Timeout = 10*1000;
            this.SendInterval = 0;
            this._idleSleep = DefaultValue.DEBUG_IDLESLEEP.Int!=0;
            this._status = Status.DISCONNECTED;
            this._sendQueue = new ConcurrentQueue<IMessage>();
            this._sentList = new List<IMessage>();
            this._observeList = new ConcurrentBag<IMessage>();
            this._io = io;
        }

        ~Modbus()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                // Marking the session disconnected first makes the worker loops fail their while
                // conditions.
                _status=Status.DISCONNECTED;
                _sendSync.Dispose();
                _sentSync.Dispose();
                _cmplSync.Dispose();
                (_io as IDisposable)?.Dispose();
                _threadSend?.Abort();
                _threadReceive?.Abort();
                _threadIdle?.Abort();
            }
            _disposed=true;
        }

        public void AddObserver(EventHandler<IMessage> handler)
        {
            this._messageChanged+=handler;
        }

        public void RemoveObserver(EventHandler<IMessage> handler)
        {
            this._messageChanged-=handler;
        }

        /// <summary>
        /// Starts each connection with an empty queue and list and unsignalled events, so nothing
        /// from the previous connection is picked up.
        /// </summary>
        private void Init()
        {
            this._sendQueue=new ConcurrentQueue<IMessage>();
            this._sentList=new List<IMessage>();
            _sendSync.Reset();
            _sentSync.Reset();
            _cmplSync.Reset();
            _receiveActive=false;
        }

        /// <summary>
        /// Acts only from DISCONNECTED; otherwise the current status is returned unchanged, so a
        /// second call while connecting or connected does nothing.
        /// </summary>
        public async Task<Status> Connect(string adr)
        {
            if(this._status==Status.DISCONNECTED)
            {
                Init();
                this._status=Status.CONNECTING;
                Status status=await Task.Run(()=>_io.Connect(adr));   
                if(status==Status.CONNECTED)
                {
                    this._threadSend=new Thread(ThreadSend);
                    _threadSend.Start();
                    this._threadReceive=new Thread(ThreadReceive);
                    _threadReceive.Start();
                    this._threadIdle=new Thread(ThreadIdle);
                    _threadIdle.Start();
                    // The workers loop while the status is not DISCONNECTED, and it is CONNECTING
                    // here, so they keep running while this waits for all three to be alive.
                    await Task.Run(async()=>
                    {
                        while(!_threadSend.IsAlive)
                        {
                            await Task.Yield();
                        }
                        while(!_threadReceive.IsAlive)
                        {
                            await Task.Yield();
                        }
                        while(!_threadIdle.IsAlive)
                        {
                            await Task.Yield();
                        }
                    });
                    // CONNECTED is set only after the workers run, so Send fails messages until
                    // then.
                    this._status=status;
                }else
                {
                    this._status=Status.DISCONNECTED;
                }
                return status;
            }else
            {
                return this._status;
            }
        }

        /// <summary>
        /// Setting DISCONNECTED first stops new sends and ends the worker loops. The link is then
        /// closed, and every queued or sent message still BUSY gets IO_ERROR so its Send call
        /// returns.
        /// </summary>
        public async Task<Status> Disconnect()
        {
            if(this._status!=Status.DISCONNECTED)
            {
                this._status=Status.DISCONNECTED;
                await Task.Run(async () =>
                {
                    this._io.Disconnect();
                    lock(_sendQueue)
                    {
                        IMessage o;
                        while(true)
                        {
                            bool success=_sendQueue.TryDequeue(out o);
                            if(!success)
                            {
                                break;
                            }

                            if(o.Status == Status.BUSY)
                            {
                                o.SetStatus(Status.IO_ERROR);
                            }
                        }
                    }

                    lock(_sentList)
                    {
                        foreach(IMessage o in this._sentList)
                        {
                            if(o.Status==Status.BUSY)
                            {
                                o.SetStatus(Status.IO_ERROR);
                            }
                        }
                    }
                    // A worker may be blocked on an event nobody will set any more, so each is
                    // aborted rather than left to notice the status.
                    this._threadSend.Abort();
                    this._threadReceive.Abort();
                    this._threadIdle.Abort();
                    while(this._threadSend.IsAlive)
                    {
                        await Task.Yield();
                    }
                    while(this._threadReceive.IsAlive)
                    {
                        await Task.Yield();
                    }
                    while(this._threadIdle.IsAlive)
                    {
                        await Task.Yield();
                    }
                });
            }
            return _status;
        }

        public async Task<IMessage> Send(IRequest req,IResponse res)
        {
            return await Send(MessageType.PDU,req,res);
        }

        public async Task<IMessage> SendAdu(IRequest req,IResponse res)
        {
            return await Send(MessageType.ADU,req,res);
        }

        /// <summary>
        /// The message is built even when not connected, so the caller always gets back a message
        /// whose status tells what happened.
        /// </summary>
        private async Task<Message.IMessage> Send(MessageType type,IRequest req,IResponse res)
        {
            IMessage message;
            if(type==MessageType.PDU)
            {
                message=MakeMessagePdu(SlaveAddr,req,res);
            }else
            {
                message=MakeMessageAdu(req,res);
            }
            if(this._status==Status.CONNECTED)
            {
                _sendQueue.Enqueue(message);
                _sendSync.Set();
                // WaitStatus blocks, so it runs on a pool thread; the await ends when the
                // receiver, the timer, an error path or Disconnect sets a final status.
                await Task.Run(()=>
                {
                    message.WaitStatus();
                });
                return message;
            }else
            {
                // Not connected: nothing is queued and the message fails at once.
                message.SetStatus(Status.IO_ERROR);
                return message;
            }
        }

        public void SetObserveMode(bool observeMode)
        {
            if(_observeMode!=observeMode)
            {
                _observeMode=observeMode;
            }
        }

        /// <summary>
        /// The message has no request, so an RTU observe message accepts a frame from any slave
        /// address.
        /// </summary>
        public void RegistObserveResponse(IResponse res)
        {
            lock(_observeList)
            {
                IMessage message=MakeMessagePdu(SlaveAddr,null,res);
                _observeList.Add(message);
            }
        }

        public void ClearObserveResponse()
        {
            lock(_observeList)
            {
                // Empties the bag by taking items until the count reaches zero.
                while(_observeList.Count!=0)
                {
                    IMessage message;
                    _observeList.TryTake(out message);
                }
            }
        }

        private IMessage WaitNextSendMessage()
        {
            // Waits in a loop because one Set may cover several Send calls. If the status turns
            // DISCONNECTED with nothing queued, the dequeue fails and null is returned.
            while(this._status!=Status.DISCONNECTED && _sendQueue.Count==0)
            {
                _sendSync.WaitOne();
            }
            lock(_sendQueue)
            {
                IMessage message;
                bool success=_sendQueue.TryDequeue(out message);
                if(success)
                {
                    return message;
                }else
                {
                    return null;
                }
            }
        }

        private void WaitSendRcvData()
        {
            int sentCount;
            lock(_sentList)
            {
                sentCount=_sentList.Count;
            }
            // Blocks the receive thread only while nothing is outstanding; a write, a failed write
            // or the idle thread releases it.
            if(sentCount==0)
            {
                _sentSync.WaitOne();
            }
        }

        private void WaitTransaction()
        {
            var sentCount=0;
            while(true)
            {
                lock(this._sentList)
                {
                    sentCount=_sentList.Count;
                }
                // Example: with TransactionNum 1, one sent message makes the count 1, which is not
                // below 1, so the thread waits on _cmplSync until CmplTransaction frees the slot.
                if(sentCount<_transactionNum)
                {
                    break;
                }
                _cmplSync.WaitOne();
            }
        }

        /// <summary>
        /// Order: stop the timer, notify observers, drop from the sent list, pause, then free a
        /// slot, so the SendInterval pause spaces consecutive sends. Every caller holds the
        /// _sentList lock.
        /// </summary>
        private void CmplTransaction(IMessage message)
        {
            message.StopTimer();
            InvokeMessage(message);
            this._sentList.Remove(message);
            if(SendInterval!=0)
            {
                Thread.Sleep(SendInterval);
            }
            this._cmplSync.Set();
        }

        private void InvokeMessage(IMessage message)
        {
            // Observers run on the UI thread synchronously at Send priority, so the worker blocks
            // until the handlers return. Without an Application the notification is dropped. A
            // handler's exception stays here, so it cannot end the worker thread that called.
            Application.Current?.Dispatcher?.Invoke(DispatcherPriority.Send,new DispatcherOperationCallback(
                                   arg=>
                                   {
                                       try
                                       {
                                           this._messageChanged?.Invoke(this,message);
                                       }catch
                                       {
                                       }
                                       return null;
                                   }),null);
        }

        /// <summary>
        /// Fails every outstanding message with one status, walking backwards because
        /// CmplTransaction removes each from the list. Each message is given a copy of the partial
        /// frame when bytes were received; SetStatus leaves an already final message as it is.
        /// </summary>
        private void AllErrorEnd(Status status,byte[] buff,ushort length)
        {
            lock(_sentList)
            {
                for(int i=_sentList.Count-1;i>=0;i--)
                {
                    Message.IMessage message=this._sentList[i];
                    if(length!=0)
                    {
                        message.StoreAduBuffer(buff,length);
                    }
                    message.SetStatus(status);
                    CmplTransaction(message);
                }
            }
        }

        /// <summary>
        /// Fails every message not yet written, which releases their Send calls.
        /// </summary>
        private void ClearSendQueue()
        {
            lock(this._sendQueue)
            {
                while(this._sendQueue.Count!=0)
                {
                    Message.IMessage message;
                    bool success=_sendQueue.TryDequeue(out message);
                    if(success)
                    {
                        message.StopTimer();
                        message.SetStatus(Status.IO_ERROR);
                    }
                }
            }
        }

        private void ThreadSend()
        {
            try
            {
                while(this._status!=Status.DISCONNECTED)
                {
                    // A free transaction slot is awaited before taking a message, so the queue is
                    // not drained while replies are pending.
                    WaitTransaction();
                    Message.IMessage message=WaitNextSendMessage();
                    if(message!=null)
                    {
                        try
                        {
                            message.StartTimer(Timeout);
                            // Slave address 0 is the Modbus broadcast: no reply is expected, so
                            // the message is never put on the sent list and is marked ACK right
                            // after the write.
                            if(message.SlaveAddr!=0)
                            {
                                // Added before the write so that a reply arriving at once already
                                // finds its message.
                                lock(this._sentList)
                                {
                                    _sentList.Add(message);
                                }
                            }
                            _io.Write(message.SendAdu);
                            if(message.SlaveAddr!=0)
                            {
                                _sentSync.Set();
                            }else
                            {
                                message.StopTimer();
                                message.SetStatus(Status.ACK);
                                InvokeMessage(message);
                            }
                        }catch
                        {
                            // A write failure fails this message and all still queued; _sentSync
                            // wakes the receiver, which completes the failed message from the sent
                            // list when it reads nothing.
                            ClearSendQueue();
                            message.StopTimer();
                            message.SetStatus(Status.IO_ERROR);
                            _sentSync.Set();
                            continue;
                        }
                    }
                }
            }catch
            {
            }
        }

        private void ThreadReceive()
        {
            try
            {
                // One buffer is reused for every frame; aduLength restarts at zero each time, and
                // messages copy what they keep.
                byte[] adu=new byte[AduTcp.ADU_SIZE];
                while(this._status!=Status.DISCONNECTED)
                {
                    ushort aduLength=0;
                    WaitSendRcvData();
                    _receiveActive=true;
                    while(this._status!=Status.DISCONNECTED)
                    {
                        // -1 means no byte: a read timeout or a read error.
                        int ireadByte=-1;
                        try
                        {
                            ireadByte=this._io.ReadByte();
                        }catch(TimeoutException)
                        {
                            ireadByte=-1;
                        }catch(Exception)
                        {
                            // For RTU, or when the link is gone, a read error fails every
                            // outstanding and queued message; for TCP with the link still up it
                            // counts as a plain timeout.
                            if(GetType()==typeof(ModbusRtu) || !this._io.IsConected())
                            {
                                lock(_sentList)
                                {
                                    foreach(IMessage message in _sentList)
                                    {
                                        message?.SetStatus(Status.IO_ERROR);
                                    }
                                }
                                ClearSendQueue();
                            }
                            ireadByte=-1;
                        }

                        if(ireadByte>=0)
                        {
                            adu[aduLength]=(byte)ireadByte;
                            aduLength++;
                            // The whole frame so far is offered again on each new byte; a message
                            // stays BUSY until the count matches one of its expected lengths.
                            if(aduLength>=ExpAduLengthMin)
                            {
                                bool end=false;
                                lock(_sentList)
                                {
                                    foreach(IMessage message in _sentList)
                                    {
                                        // The first message that leaves BUSY is completed and ends
                                        // this frame. Any status other than ACK or NACK, such as a
                                        // CRC error, also fails the queued messages.
                                        Status status=message.Parse(adu,aduLength);
                                        switch(status)
                                        {
                                            case Status.BUSY:
                                                // Inside this switch, continue moves on to the next
                                                // sent message.
                                                continue;
                                            case Status.ACK:
                                            case Status.NACK:
                                                break;
                                            default:
                                                ClearSendQueue();
                                                break;
                                        }
                                        CmplTransaction(message);
                                        end=true;
                                        break;
                                    }
                                }
                                if(end)
                                {
                                    break;
                                }

                                // A frame that no sent message claimed is tried on the observe
                                // messages: a match is timestamped, reported and reset to BUSY for
                                // reuse, and a failed parse is reset as well.
                                if(_observeMode)
                                {
                                    lock(_observeList)
                                    {
                                        foreach(IMessage message in _observeList)
                                        {
                                            Status status=message.Parse(adu,aduLength);
                                            if(status==Status.ACK || status==Status.NACK)
                                            {
                                                end=true;
                                                message.SetTime();
                                                InvokeMessage(message);
                                                message.ResetStatus();
                                                break;
                                            }else
                                            {
                                                if(status!=Status.BUSY)
                                                {
                                                    message.ResetStatus();
                                                }
                                            }
                                        }
                                    }

                                }
                                if(end)
                                {
                                    break;
                                }
                            }
                        }else
                        {
                            // A read gap after some bytes means the frame ended short, so all
                            // outstanding messages time out with the partial frame stored.
                            if(aduLength!=0)
                            {
                                AllErrorEnd(Status.TIME_OUT,adu,aduLength);
                                ClearSendQueue();
                                break;
                            }else
                            {
                                // Nothing received: complete messages that their timer or an error
                                // path has already ended, and leave once the sent list is empty.
                                lock(_sentList)
                                {
                                    for(int i=_sentList.Count-1;i>=0;i--)
                                    {
                                        Message.IMessage message=this._sentList[i];
                                        if(message.Status==Status.TIME_OUT || message.Status==Status.IO_ERROR)
                                        {
                                            ClearSendQueue();
                                            CmplTransaction(message);
                                        }
                                    }
                                    if(_sentList.Count==0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // When the frame fills the buffer, every outstanding message ends with
                        // IO_ERROR before another byte could be written past its end.
                        if(aduLength>=AduTcp.ADU_SIZE)
                        {
                            AllErrorEnd(Status.IO_ERROR,adu,aduLength);
                            ClearSendQueue();
                            break;
                        }
                    }
                    // Clearing this lets the idle thread wake the receiver again.
                    _receiveActive=false;
                }
            }catch
            {
            }
        }

        private void ThreadIdle()
        {
            try
            {
                while(this._status!=Status.DISCONNECTED)
                {
                    bool isIdle=false;
                    lock(_sentList)
                    {
                        // Idle means nothing outstanding, no frame in progress and input waiting
                        // on the link.
                        if(_sentList.Count==0 && !_receiveActive && _io.IsExist())
                        {
                            isIdle=true;
                        }
                    }
                    if(isIdle)
                    {
                        // Set before signalling so the next pass does not signal again before the
                        // receiver starts.
                        _receiveActive=true;
                        _sentSync.Set();
                    }
                    // Without DEBUG_IDLESLEEP this loop polls without any pause.
                    if(_idleSleep)
                    {
                        Thread.Sleep(1);
                    }
                }
            }catch
            {
            }
        }
    }
}
