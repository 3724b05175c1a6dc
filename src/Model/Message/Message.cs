/*
 * Base for one Modbus exchange: it holds the request, the expected response, the sent and received
 * frames, timing and a final status. A message starts BUSY, and the first non-BUSY status given to
 * SetStatus sticks and releases WaitStatus, whether it comes from the receiver after parsing, from
 * the timeout timer or from an error path. ResetStatus makes it BUSY again so it can be matched
 * once more. Subclasses set the ack and nack lengths that CheckLength compares received counts
 * against.
 */
using System;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Communicator.Model.Message
{
    public abstract class Message : IMessage,IBuildable,IDisposable
    {
        public const int MBAP_LENGTH=Constants.AduTcp.HEADER_LENGTH;
        public const int RTU_CRC_LENGTH=Constants.AduRtu.CRC_LENGTH;
        public Status Status { get; private set; }
        public byte SlaveAddr { get; protected set; }
        public IRequest Request { get { return _req; } }
        public IResponse Response { get { return _res; } }
        public byte[] SendAdu => this._sendAdu;
        public byte[] RcvAdu => this._rcvAdu;
        public abstract Status Parse(byte[] adu,ushort length);
        public Time Time { get; }

        protected IRequest _req;
        protected IResponse _res;
        /// <summary>
        /// Frame lengths for a normal reply and an exception reply, filled in by the subclass
        /// constructor.
        /// </summary>
        protected int _expLengthAck;
        protected int _expLengthNack;
        protected byte[] _sendAdu;
        protected byte[] _rcvAdu;
        private Timer _timer;
        /// <summary>
        /// Set once per final status; being auto-reset, it releases a single waiter per Set.
        /// </summary>
        protected readonly AutoResetEvent _statusEvent;
        private bool _disposed;

        public Message(IRequest req,IResponse res)
        {
            this.Status=Communicator.Model.Status.BUSY;
            this._req=req;
            this._res=res;
            this.Time=new Time();
            this._timer=null;
            _statusEvent=new AutoResetEvent(false);
        }

        ~Message()
        {
            Dispose(false);
        }

        /// <summary>
        /// Because the event auto-resets, a second call on the same message waits for the next
        /// final status.
        /// </summary>
        public Status WaitStatus()
        {
            _statusEvent.WaitOne();
            return this.Status;
        }

        /// <summary>
        /// Used for observed frames, which have no timer, so start and end get the same instant.
        /// </summary>
        public void SetTime()
        {
            this.Time.Start=DateTime.Now;
            this.Time.End=Time.Start;
        }

        /// <summary>
        /// Arms the timeout only once per message; later calls do nothing. The interval is in
        /// milliseconds, as System.Timers.Timer takes it.
        /// </summary>
        public void StartTimer(int timeout)
        {
            if(this._timer==null)
            {
                this.Time.Start=DateTime.Now;
                _timer=new Timer(timeout);
                _timer.Elapsed+=((sender,e) =>
                {
                    // Disabling inside the handler makes the timeout fire at most once.
                    this._timer.Enabled=false;
                    this.SetStatus(Communicator.Model.Status.TIME_OUT);
                });
                _timer.Start();
            }

        }

        public void StopTimer()
        {
            if(this._timer!=null)
            {
                this.Time.End=DateTime.Now;
                this._timer.Stop();
                // The empty using block only disposes the timer; _timer stays non-null, so
                // StartTimer will not arm this message again.
                using(this._timer)
                {
                }
            }
        }

        public void SetStatus(Status status)
        {
            // Only the first final status counts; later calls, including a timer firing after a
            // reply, are ignored. The lock keeps the timer's thread and the receiver from both
            // passing the check.
            lock(this._statusEvent)
            {
                if(this.Status==Communicator.Model.Status.BUSY && status!=Communicator.Model.Status.BUSY)
                {
                    this.Status=status;
                    this._statusEvent.Set();
                }
            }
        }

        /// <summary>
        /// Does not touch the event; it only lets an observe message be parsed and matched again.
        /// </summary>
        public void ResetStatus()
        {
            this.Status=Communicator.Model.Status.BUSY;
        }

        /// <summary>
        /// Copies the first length bytes, because the receive buffer is reused for the next frame.
        /// </summary>
        public void StoreAduBuffer(byte[] adu,ushort length)
        {
            byte[] buff=new byte[length];
            Array.Copy(adu,buff,length);
            _rcvAdu=buff;
        }

        /// <summary>
        /// The nack length is checked first, so if both lengths equal the count the frame is taken
        /// as NACK. BUSY means the count fits neither yet.
        /// </summary>
        protected Status CheckLength(int length)
        {
            if(this._expLengthNack==length)
            {
                return Communicator.Model.Status.NACK;
            }
            if(this._expLengthAck==length)
            {
                return Communicator.Model.Status.ACK;
            }
            return Communicator.Model.Status.BUSY;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up the event and timer only on the first call; later calls just keep the flag
        /// set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                this._statusEvent.Dispose();
                StopTimer();
            }
            _disposed=true;
        }

        protected abstract bool CheckHeader(byte[] adu);
    }
}
