/*
 * Holds named settings as shared static instances, each a key with a built-in default. A setting
 * with a section reads the shared ini file lazily on its first Int, Bool or Str get and caches the
 * result. A setting with a null section never touches the file and keeps its default or whatever
 * is set. A set marks the value loaded, so a later get will not read the file over it. SaveSetting
 * writes the sectioned settings back through Save.
 */
using System.IO.Ports;
using Communicator.Model.Io;
using Communicator.Util;

namespace Communicator.Model
{
    public class DefaultValue
    {
        /// <summary>
        /// Built-in serial and slave defaults; the three enum values also seed the SERIAL_*
        /// settings below as integers.
        /// </summary>
        public static readonly byte DEFAULT_MODBUS_ADDR=1;
        public static readonly Baudrate DEFAULT_MODBUS_BAUDRATE=Baudrate.BAUDRATE_115200;
        public static readonly Parity DEFAULT_MODBUS_PARITY=Parity.Even;
        public static readonly StopBits DEFAULT_MODBUS_STOPBIT=StopBits.One;

        /// <summary>
        /// Settings built with a null section are never read from or saved to the ini file; they
        /// live only in memory for the life of the process.
        /// </summary>
        public static readonly DefaultValue MODBUS_TYPE=new DefaultValue(null,"TYPE",0);
        public static readonly DefaultValue MODBUS_SLAVE_ADDR=new DefaultValue("MODBUS","ADDR",DEFAULT_MODBUS_ADDR);
        public static readonly DefaultValue MODBUS_TIMEOUT=new DefaultValue("MODBUS","TIMEOUT",1000);
        public static readonly DefaultValue MODBUS_SENDINTERVAL=new DefaultValue(null,"SENDINTERVAL",0);

        public static readonly DefaultValue DEBUG_LOGOUT=new DefaultValue(null,"LOGOUT",1);
        public static readonly DefaultValue DEBUG_IDLESLEEP=new DefaultValue(null,"IDLESLEEP",1);

        /// <summary>
        /// String settings (this one and TCP_IPADDR) keep _int null, so they are meant to be read
        /// through Str only; a cast of the null _int in Int or Bool would throw.
        /// </summary>
        public static readonly DefaultValue SERIAL_COMPORT=new DefaultValue("SERIAL","COMPORT","COM1");
        /// <summary>
        /// Enum settings are stored as the enum's integer value, so the ini file holds a number
        /// rather than a name.
        /// </summary>
        public static readonly DefaultValue SERIAL_BAUDRATE=new DefaultValue("SERIAL","BAUDRATE",(int)DEFAULT_MODBUS_BAUDRATE);
        public static readonly DefaultValue SERIAL_PARITY=new DefaultValue("SERIAL","PARITY",(int)DEFAULT_MODBUS_PARITY);
        public static readonly DefaultValue SERIAL_STOPBITS=new DefaultValue("SERIAL","STOPBITS",(int)DEFAULT_MODBUS_STOPBIT);
        public static readonly DefaultValue SERIAL_DATABITS=new DefaultValue("SERIAL","DATABIT",8);
        public static readonly DefaultValue SERIAL_HANDSHAKE=new DefaultValue(null,"HANDSHAKE",0);
        public static readonly DefaultValue SERIAL_TIMEOUT_READ=new DefaultValue(null,"TIMEOUTREAD",1000);
        public static readonly DefaultValue SERIAL_TIMEOUT_WRITE=new DefaultValue(null,"TIMEOUTWRITE",1000);

        public static readonly DefaultValue TCP_IPADDR=new DefaultValue(null,"IPADDR","");
        public static readonly DefaultValue TCP_PORT=new DefaultValue(null,"PORT",502);
        public static readonly DefaultValue TCP_TIMEOUTRECEIVE=new DefaultValue(null,"TIMEOUTRECEIVE",1000);
        public static readonly DefaultValue TCP_TIMEOUTSEND=new DefaultValue(null,"TIMEOUTSEND",1000);
        public static readonly DefaultValue TCP_TRANSACTIONNUM=new DefaultValue(null,"TRANSACTIONNUM",1);

        public static readonly DefaultValue VIEW_LOG_LINENUM=new DefaultValue("VIEW","LOG_LINENUM",1000);
        public static readonly DefaultValue VIEW_LOG_SCROLL=new DefaultValue("VIEW","LOG_SCROLL",1);
        public static readonly DefaultValue VIEW_PERIOD_INTERVAL=new DefaultValue(null,"PERIOD_INTERVAL",100);
        public static readonly DefaultValue VIEW_RADIX_HEX=new DefaultValue("VIEW","RADIX_HEX",0);
        public static readonly DefaultValue VIEW_TX_NOCHECK=new DefaultValue(null,"TX_NOCHECK",0);
        public static readonly DefaultValue VIEW_SEND_ADU=new DefaultValue(null,"SEND_ADU",0);

        private readonly string _section;
        private readonly string _key;
        /// <summary>
        /// The constructor leaves exactly one of _str and _int non-null, and Save decides by that
        /// whether it writes a string or an int.
        /// </summary>
        private string _str;
        private int? _int;
        /// <summary>
        /// Set after the first file read or any set, and never cleared, so each sectioned setting
        /// reads the file at most once.
        /// </summary>
        private bool _loaded;

        private DefaultValue(string section,string key,int value)
        {
            _section=section;
            _key=key;
            _int=value;
            _str=null;
        }
        private DefaultValue(string section,string key,string value)
        {
            _section=section;
            _key=key;
            _int=null;
            _str=value;
        }

        /// <summary>
        /// Shares _int and the load-once flag with Bool, so a first read through either one loads
        /// the value for both.
        /// </summary>
        public int Int
        {
            get
            {
                if(_section!=null && !_loaded)
                {
                    // The file is read once, before any value is set: the current value is passed
                    // as the fallback, so a missing key keeps the default, and what the file
                    // returns is cached back. After that a set value is not read over.
                    _int=IniFile.GetSharedInstance().GetInt(_section,_key,(int)_int);
                    _loaded=true;
                }
                return (int)_int;
            }
            set
            {
                _int=value;
                _loaded=true;
            }
        }

        /// <summary>
        /// Any non-zero stored value reads as true; setting true stores 1 and false stores 0, so
        /// Int and Bool see the same value.
        /// </summary>
        public bool Bool
        {
            get
            {
                if(_section!=null && !_loaded)
                {
                    _int=IniFile.GetSharedInstance().GetInt(_section,_key,(int)_int);
                    _loaded=true;
                }
                return _int!=0;
            }
            set
            {
                _int=value ? 1 : 0;
                _loaded=true;
            }
        }

        /// <summary>
        /// For a string setting the fallback passed to the file is the built-in string, so a
        /// missing key keeps it.
        /// </summary>
        public string Str
        {
            get
            {
                if(_section!=null && !_loaded)
                {
                    _str=IniFile.GetSharedInstance().GetStr(_section,_key,_str);
                    _loaded=true;
                }
                return _str;
            }
            set
            {
                _str=value;
                _loaded=true;
            }
        }

        /// <summary>
        /// Writes only settings with a section, and prefers the string value when one is held. It
        /// does not load first, so a setting never read or set writes its built-in default over
        /// what the file holds.
        /// </summary>
        public void Save()
        {
            if(_section!=null)
            {
                if(_str!=null)
                {
                    IniFile.GetSharedInstance().SetStr(_section,_key,_str);
                }else if(_int!=null)
                {
                    IniFile.GetSharedInstance().SetInt(_section,_key,(int)_int);
                }
            }
        }

        /// <summary>
        /// Lists every setting that has a section; a new sectioned setting is persisted only if it
        /// is added here.
        /// </summary>
        public static void SaveSetting()
        {
            MODBUS_SLAVE_ADDR.Save();
            MODBUS_TIMEOUT.Save();
            SERIAL_COMPORT.Save();
            SERIAL_BAUDRATE.Save();
            SERIAL_PARITY.Save();
            SERIAL_STOPBITS.Save();
            SERIAL_DATABITS.Save();
            VIEW_LOG_LINENUM.Save();
            VIEW_LOG_SCROLL.Save();
            VIEW_RADIX_HEX.Save();
        }
    }
}
