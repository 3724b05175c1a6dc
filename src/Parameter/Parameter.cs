/*
 * Abstract base for a device parameter that keeps its connection flag, slave id, status and
 * display radix, and tells subscribers through delegate lists when any of them changes. Connected
 * and SlaveId both raise the enable observers with the pair of values, and ReadIsEnable derives
 * readiness from the same pair. Status changes must pass a transition rule before observers hear
 * of them. Periodic work runs in async handlers that callers register, which BeforePeriod and
 * Period await one after another, and StopPeriod only forwards a stop request to its subscribers.
 */
using Communicator.Model;
using System.Threading.Tasks;
using System.Linq;

namespace Communicator.Parameter
{
    public abstract class Parameter
        : IParameter
    {
        //------------------------------------------------------
        // フィールド
        //------------------------------------------------------
        protected const int BIT0 = (1 << 0);
        /// <summary>
        /// These masks run from BIT0 = 1 up to BIT15 = 32768, for derived classes to test or set
        /// single flags in 16-bit register values.
        /// </summary>
        protected const int BIT1 = (1 << 1);
        protected const int BIT2 = (1 << 2);
        protected const int BIT3 = (1 << 3);
        protected const int BIT4 = (1 << 4);
        protected const int BIT5 = (1 << 5);
        protected const int BIT6 = (1 << 6);
        protected const int BIT7 = (1 << 7);
        protected const int BIT8 = (1 << 8);
        protected const int BIT9 = (1 << 9);
        protected const int BIT10 = (1 << 10);
        protected const int BIT11 = (1 << 11);
        protected const int BIT12 = (1 << 12);
        protected const int BIT13 = (1 << 13);
        protected const int BIT14 = (1 << 14);
        protected const int BIT15 = (1 << 15);

        protected bool _connected = false;

        private Status _status = Status.NONE;

        protected byte _slaveId;

        // イベント
        public delegate void StatusChanged( object sender, Status status );
        /// <summary>
        /// Multicast delegate that stays null until an observer is added, which is why every raise
        /// uses the null-conditional call.
        /// </summary>
        protected StatusChanged _statusChanged;

        public delegate void EnableChanged( object sender, bool connected, byte slaveId );
        protected EnableChanged _enableChanged;

        /// <summary>
        /// Awaits each registered handler in registration order, one at a time, and stops at the
        /// first result that is not ACK, so later handlers never run after a failure; the returned
        /// status is that failing result, or ACK when every handler returned ACK.
        /// </summary>
        public async Task<Status> BeforePeriod()
        {
            Status status = Status.IO_ERROR;
            foreach( AsyncEventHander handder in _beforePeriod.GetInvocationList().OfType<AsyncEventHander>())
            {
                status = await handder.Invoke(this);
                if( status != Status.ACK )
                {
                    break;
                }
            }
            return status;
        }
        /// <summary>
        /// Same sequence as BeforePeriod, over the handlers added with AddPeriodEvent.
        /// </summary>
        public async Task<Status> Period()
        {
            Status status = Status.IO_ERROR;
            foreach( AsyncEventHander handder in _period.GetInvocationList().OfType<AsyncEventHander>())
            { 
                status = await handder.Invoke(this);
                if( status != Status.ACK )
                {
                    break;
                }
            }
            return status;
        }

        public delegate Task<Status> AsyncEventHander( object sender );

        private AsyncEventHander _beforePeriod;
        private AsyncEventHander _period;

        //------------------------------------------------------
        // イベント
        //------------------------------------------------------
        public void AddStatusObserver( StatusChanged handler ) { _statusChanged += handler; }
        public void RemoveStatusObserver( StatusChanged handler ) { _statusChanged -= handler; }

        public void AddEnableObserver( EnableChanged handler ) { _enableChanged += handler; }
        public void RemoveEnableObserver( EnableChanged handler ) { _enableChanged -= handler; }

        /// <summary>
        /// Adding the same handler twice makes it run twice per call; removing one that was never
        /// added leaves the list unchanged.
        /// </summary>
        public void AddBeforePeriodEvent( AsyncEventHander handler ){ _beforePeriod += handler;}
        public void RemoveBeforePeriodEvent( AsyncEventHander handler){ _beforePeriod -= handler;}
        public void AddPeriodEvent( AsyncEventHander handler){ _period += handler;}
        public void RemovePeriodEvent( AsyncEventHander handler){ _period -= handler;}

        //------------------------------------------------------
        // プロパティ
        //------------------------------------------------------
        public bool Connected
        {
            get { return _connected; }
            // Observers are told only on a real change, and they also receive the slave id, so
            // they can judge the combined enable state without reading it back.
            set
            {
                if( _connected != value )
                {
                    _connected = value;
                    _enableChanged?.Invoke(this, _connected, _slaveId );
                }
            }
        }

        public Status Status
        {
            get { return _status; }
            // Out of NONE only BUSY or STOP are accepted; any other value is dropped without
            // notice, so setting ACK first leaves the status at NONE. From any other state every
            // value is accepted, including NONE again, and observers then receive the new status.
            set
            {
                if( _status != value )
                {
                    bool can = false;

                    switch( _status )
                    {
                    case Status.NONE :
                        can = (value == Status.BUSY || value == Status.STOP);
                        break;
                    default :
                        can = true;
                        break;
                    }
                    if( can )
                    {
                        _status = value;
                        _statusChanged?.Invoke(this, _status );
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the status was not already BUSY; since BUSY passes the transition rule
        /// from every state, true also means the status is now BUSY and observers were notified.
        /// </summary>
        public bool SetBusy()
        {
            if( _status != Status.BUSY )
            {
                Status = Status.BUSY;
                return true;
            }
            return false;
        }

        public bool IsBusy() { return ( _status == Status.BUSY ); }

        public byte SlaveId
        {
            get { return _slaveId; }
            // Like Connected, this notifies enable observers only when the id actually changes.
            set
            {
                if( _slaveId != value )
                {
                    _slaveId = value;
                    _enableChanged?.Invoke(this, _connected, _slaveId );
                }
            }
        }

        //------------------------------------------------------
        // SQパラメータ入力I/F
        //------------------------------------------------------
        public bool ReadIsEnable
        {
            // A slave id of 0 disables reading even while connected.
            get { return ( _connected && _slaveId != 0 ); }
        }

        //------------------------------------------------------
        // HEX/SIGNED選択(true:hex false:signed)
        //------------------------------------------------------
        private bool _radixHex = true;

        public bool RadixHex
        {
            get { return _radixHex; }
            // Observers get the new radix only when it differs from the current one; the default
            // is hex.
            set
            {
                if( _radixHex != value )
                {
                    _radixHex = value;
                    _radixChanged?.Invoke(this,value);
                }
            }
        }
        public delegate void RadixChanged( object sender, bool hex );
        private RadixChanged _radixChanged;
        public void AddRadixObserver( RadixChanged handler ){ _radixChanged += handler;}
        public void RemoveRadixObserver( RadixChanged handler){ _radixChanged -= handler;}

        //周期処理を停止するイベント
        public delegate void PeriodStopRequest( object sender );
        protected PeriodStopRequest _periodStopRequest;
        public void AddPeriodStopEvent(PeriodStopRequest handler){_periodStopRequest += handler;}
        public void RemovePeriodStopEvent(PeriodStopRequest handler){_periodStopRequest -= handler;}
        /// <summary>
        /// Changes no state here; it only raises the stop request to whoever subscribed through
        /// AddPeriodStopEvent, and does nothing if no one did.
        /// </summary>
        public void StopPeriod()
        {
            _periodStopRequest?.Invoke(this);
        }
    }
}
