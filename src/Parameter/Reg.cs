/*
 * Holds a fixed table of named address spans, each a start address Adr paired with a count Num,
 * built once when the Reg type initializes. Most groups define a base block and derive single
 * entries from it by adding an OFS_ offset to the block's Adr. Standalone entries give both
 * numbers directly. The fields are static readonly and run in textual order, so a base entry and
 * its offsets must stay above the entries that add them.
 */
namespace Communicator.Parameter
{
    /// <summary>
    /// Adr and Num have private setters, so values can be set only inside this class, by
    /// constructor or object initializer; outside code can only read them.
    /// </summary>
    public class Reg
    {
        /// <summary>
        /// Leaves Adr and Num at 0; the static entries below use it together with object
        /// initializers.
        /// </summary>
        public Reg() { }

        /// <summary>
        /// Lets code outside the class build a span, since it cannot use the private setters.
        /// </summary>
        public Reg(ushort adr, ushort num)
        {
            this.Adr = adr;
            this.Num = num;
        }

        public ushort Adr { get; private set; }
        public ushort Num { get; private set; }

        // basic status information

        public static readonly Reg BASIC_INFO = new Reg { Adr = 0x0000, Num = 15 };

        /// <summary>
        /// These offsets are static readonly rather than const, so each must be declared before the
        /// entry that reads it; a later-declared offset would still read as 0 at that point and
        /// silently give the base address.
        /// </summary>
        public static readonly int OFS_STATUS = 0x0000;
        public static readonly int OFS_WARNING = 0x0001;
        public static readonly int OFS_VO = 0x0002;
        public static readonly int OFS_IO = 0x0003;
        public static readonly int OFS_TA = 0x0004;
        public static readonly int OFS_OUTPUT_TIME = 0x0005;
        /// <summary>
        /// Offset 7, not 6, because OUTPUT_TIME at offset 5 has Num 2 and so covers offsets 5 and
        /// 6; likewise TARGET_V sits at 9 after ACTIVE_TIME covers 7 and 8.
        /// </summary>
        public static readonly int OFS_ACTIVE_TIME = 0x0007;
        public static readonly int OFS_TARGET_V = 0x0009;
        public static readonly int OFS_TARGET_I = 0x000A;
        public static readonly int OFS_CAP_LIFETIME = 0x000B;
        public static readonly int OFS_FAN_LIFETIME = 0x000C;
        public static readonly int OFS_VAUX = 0x000D;
        /// <summary>
        /// Offset 0x000E is the last of BASIC_INFO's 15 positions (0x0000 to 0x000E), so the
        /// derived entries stay inside the block.
        /// </summary>
        public static readonly int OFS_DELAYOCP_SUM = 0x000E;

        /// <summary>
        /// Each derived Adr is the block Adr plus the offset, cast to ushort; the int sum would
        /// wrap past 0xFFFF. For example STATUS is 0x0000 + 0 = 0x0000 and WARNING is 0x0001.
        /// </summary>
        public static readonly Reg STATUS = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_STATUS), Num = 1 };
        public static readonly Reg WARNING = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_WARNING), Num = 1 };

        public static readonly Reg VO = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_VO), Num = 1 };
        public static readonly Reg IO = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_IO), Num = 1 };
        public static readonly Reg TA = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_TA), Num = 1 };

        /// <summary>
        /// Num 2 here, so a read of OUTPUT_TIME spans addresses 0x0005 and 0x0006.
        /// </summary>
        public static readonly Reg OUTPUT_TIME = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_OUTPUT_TIME), Num = 2 };
        public static readonly Reg ACTIVE_TIME = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_ACTIVE_TIME), Num = 2 };

        public static readonly Reg TARGET_V = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_TARGET_V), Num = 1 };
        public static readonly Reg TARGET_I = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_TARGET_I), Num = 1 };

        public static readonly Reg CAP_LIFETIME = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_CAP_LIFETIME), Num = 1 };
        public static readonly Reg FAN_LIFETIME = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_FAN_LIFETIME), Num = 1 };

        public static readonly Reg VAUX = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_VAUX), Num = 1 };

        public static readonly Reg DELAYOCP_SUM = new Reg { Adr = (ushort)(BASIC_INFO.Adr + OFS_DELAYOCP_SUM), Num = 1 };

        // model rated information

        public static readonly Reg MODEL_NAME = new Reg { Adr = 0x01F4, Num = 0x000F };
        /// <summary>
        /// SERIAL at 0x0208 is MODEL_NAME's 0x01F4 plus 20, and LOT at 0x021C and RATED_INFO at
        /// 0x0230 continue the same step of 20.
        /// </summary>
        public static readonly Reg SERIAL = new Reg { Adr = 0x0208, Num = 0x0008 };
        public static readonly Reg LOT = new Reg { Adr = 0x021C, Num = 0x0008 };

        /// <summary>
        /// Num 6 is exactly three 2-wide values at offsets 0, 2 and 4.
        /// </summary>
        public static readonly Reg RATED_INFO = new Reg { Adr = 0x0230, Num = 6 };

        public static readonly int OFS_RATED_V = 0x0000;
        public static readonly int OFS_RATED_I = 0x0002;
        public static readonly int OFS_RATED_W = 0x0004;

        /// <summary>
        /// Gives RATED_V 0x0230, RATED_I 0x0232 and RATED_W 0x0234, each with Num 2.
        /// </summary>
        public static readonly Reg RATED_V = new Reg { Adr = (ushort)(RATED_INFO.Adr + OFS_RATED_V), Num = 2 };
        public static readonly Reg RATED_I = new Reg { Adr = (ushort)(RATED_INFO.Adr + OFS_RATED_I), Num = 2 };
        public static readonly Reg RATED_W = new Reg { Adr = (ushort)(RATED_INFO.Adr + OFS_RATED_W), Num = 2 };

        // Alarm log information

        public static readonly Reg LOG_ALARM_LIGHT = new Reg { Adr = 0x0258, Num = 4 };
        /// <summary>
        /// HEAVY at 0x0262 is LIGHT's 0x0258 plus 10, and each has Num 4.
        /// </summary>
        public static readonly Reg LOG_ALARM_HEAVY = new Reg { Adr = 0x0262, Num = 4 };

        // system version information

        public static readonly Reg SYSTEMVER = new Reg { Adr = 0x03E8, Num = 2 };

        // remote control

        public static readonly Reg RC_ON = new Reg { Adr = 0x0000, Num = 1 };

        // RC configuration

        public static readonly Reg RC_CONFIG_INFO = new Reg { Adr = 0x000A, Num = 4 };

        /// <summary>
        /// Added to 0x000A, these give RC_SOURCE 0x000A through INVERSE_LOGIC 0x000D, filling
        /// RC_CONFIG_INFO's Num of 4.
        /// </summary>
        public static readonly int OFS_RC_SOURCE = 0x0000;
        public static readonly int OFS_CNT_SAVE = 0x0001;
        public static readonly int OFS_CHATTER_COUNT = 0x0002;
        public static readonly int OFS_INVERSE_LOGIC = 0x0003;

        public static readonly Reg RC_SOURCE = new Reg { Adr = (ushort)(RC_CONFIG_INFO.Adr + OFS_RC_SOURCE), Num = 1 };
        public static readonly Reg CNT_SAVE = new Reg { Adr = (ushort)(RC_CONFIG_INFO.Adr + OFS_CNT_SAVE), Num = 1 };
        public static readonly Reg CHATTER_COUNT = new Reg { Adr = (ushort)(RC_CONFIG_INFO.Adr + OFS_CHATTER_COUNT), Num = 1 };
        public static readonly Reg INVERSE_LOGIC = new Reg { Adr = (ushort)(RC_CONFIG_INFO.Adr + OFS_INVERSE_LOGIC), Num = 1 };

        // Target Source

        public static readonly Reg TARGET_SOURCE_INFO = new Reg { Adr = 0x0064, Num = 2 };

        public static readonly int OFS_SOURCE_CV = 0x0000;
        public static readonly int OFS_SOURCE_CC = 0x0001;

        /// <summary>
        /// Yields 0x0064 for CV and 0x0065 for CC.
        /// </summary>
        public static readonly Reg TARGET_CV_SOURCE = new Reg { Adr = (ushort)(TARGET_SOURCE_INFO.Adr + OFS_SOURCE_CV), Num = 1 };
        public static readonly Reg TARGET_CC_SOURCE = new Reg { Adr = (ushort)(TARGET_SOURCE_INFO.Adr + OFS_SOURCE_CC), Num = 1 };

        // Com Target

        public static readonly Reg COM_TARGET_INFO = new Reg { Adr = 0x006E, Num = 2 };

        public static readonly int OFS_COM_TARGET_CV = 0x0000;
        public static readonly int OFS_COM_TARGET_CC = 0x0001;

        /// <summary>
        /// Yields 0x006E for CV and 0x006F for CC.
        /// </summary>
        public static readonly Reg COM_TARGET_CV = new Reg { Adr = (ushort)(COM_TARGET_INFO.Adr + OFS_COM_TARGET_CV), Num = 1 };
        public static readonly Reg COM_TARGET_CC = new Reg { Adr = (ushort)(COM_TARGET_INFO.Adr + OFS_COM_TARGET_CC), Num = 1 };

        // SlewRate

        public static readonly Reg SLEWRATE_RISE_INFO = new Reg { Adr = 0x0078, Num = 2 };
        public static readonly int OFS_SLEWRATE_RISE_VO = 0x0000;
        public static readonly int OFS_SLEWRATE_RISE_IO = 0x0001;
        /// <summary>
        /// Yields 0x0078 for VO and 0x0079 for IO.
        /// </summary>
        public static readonly Reg SLEWRATE_RISE_VO = new Reg { Adr = (ushort)(SLEWRATE_RISE_INFO.Adr + OFS_SLEWRATE_RISE_VO), Num = 1 };
        public static readonly Reg SLEWRATE_RISE_IO = new Reg { Adr = (ushort)(SLEWRATE_RISE_INFO.Adr + OFS_SLEWRATE_RISE_IO), Num = 1 };

        /// <summary>
        /// With base 0x007D the derived entries are VO 0x007D and IO 0x007E.
        /// </summary>
        public static readonly Reg SLEWRATE_RSP_INFO = new Reg { Adr = 0x007D, Num = 2 };
        public static readonly int OFS_SLEWRATE_RSP_VO = 0x0000;
        public static readonly int OFS_SLEWRATE_RSP_IO = 0x0001;
        public static readonly Reg SLEWRATE_RSP_VO = new Reg { Adr = (ushort)(SLEWRATE_RSP_INFO.Adr + OFS_SLEWRATE_RSP_VO), Num = 1 };
        public static readonly Reg SLEWRATE_RSP_IO = new Reg { Adr = (ushort)(SLEWRATE_RSP_INFO.Adr + OFS_SLEWRATE_RSP_IO), Num = 1 };

        // protect setting

        public static readonly Reg PROTECT_MODE_INFO = new Reg { Adr = 0x00C8, Num = 2 };

        public static readonly int OFS_PROTECT_MODE_OVP = 0x0000;
        public static readonly int OFS_PROTECT_MODE_OCP = 0x0001;

        /// <summary>
        /// Yields 0x00C8 for OVP and 0x00C9 for OCP.
        /// </summary>
        public static readonly Reg PROTECT_MODE_OVP = new Reg { Adr = (ushort)(PROTECT_MODE_INFO.Adr + OFS_PROTECT_MODE_OVP), Num = 1 };
        public static readonly Reg PROTECT_MODE_OCP = new Reg { Adr = (ushort)(PROTECT_MODE_INFO.Adr + OFS_PROTECT_MODE_OCP), Num = 1 };

        // parallel function

        public static readonly Reg PF_MODE = new Reg { Adr = 0x01FE, Num = 2 };
        /// <summary>
        /// PF_MODE is both the block and a readable entry; its halves are PF_MODE_CV 0x01FE and
        /// PF_MODE_CC 0x01FF.
        /// </summary>
        public static readonly int OFS_PF_MODE_CV = 0x0000;
        public static readonly int OFS_PF_MODE_CC = 0x0001;
        public static readonly Reg PF_MODE_CV = new Reg { Adr = (ushort)(PF_MODE.Adr + OFS_PF_MODE_CV), Num = 1 };
        public static readonly Reg PF_MODE_CC = new Reg { Adr = (ushort)(PF_MODE.Adr + OFS_PF_MODE_CC), Num = 1 };

        /// <summary>
        /// 0x0208 is also SERIAL's Adr, so Adr alone does not pick out one entry here and any
        /// lookup keyed only by it would collide.
        /// </summary>
        public static readonly Reg PF_COUNT = new Reg { Adr = 0x0208, Num = 1 };

        public static readonly Reg PF_THRESH_CV = new Reg { Adr = 0x0212, Num = 2 };
        public static readonly int OFS_PF_THRESH_CV_TRACKING = 0x0000;
        public static readonly int OFS_PF_THRESH_CV_FIX = 0x0001;
        /// <summary>
        /// Yields 0x0212 for TRACKING and 0x0213 for FIX.
        /// </summary>
        public static readonly Reg PF_THRESH_CV_TRACKING = new Reg { Adr = (ushort)(PF_THRESH_CV.Adr + OFS_PF_THRESH_CV_TRACKING), Num = 1 };
        public static readonly Reg PF_THRESH_CV_FIX = new Reg { Adr = (ushort)(PF_THRESH_CV.Adr + OFS_PF_THRESH_CV_FIX), Num = 1 };

        /// <summary>
        /// Base 0x021C is the same number as LOT; CC TRACKING is 0x021C and FIX 0x021D.
        /// </summary>
        public static readonly Reg PF_THRESH_CC = new Reg { Adr = 0x021C, Num = 2 };
        public static readonly int OFS_PF_THRESH_CC_TRACKING = 0x0000;
        public static readonly int OFS_PF_THRESH_CC_FIX = 0x0001;
        public static readonly Reg PF_THRESH_CC_TRACKING = new Reg { Adr = (ushort)(PF_THRESH_CC.Adr + OFS_PF_THRESH_CC_TRACKING), Num = 1 };
        public static readonly Reg PF_THRESH_CC_FIX = new Reg { Adr = (ushort)(PF_THRESH_CC.Adr + OFS_PF_THRESH_CC_FIX), Num = 1 };

        /// <summary>
        /// Base 0x0226 continues the step of 10 after 0x0212 and 0x021C; CV is 0x0226 and CC
        /// 0x0227.
        /// </summary>
        public static readonly Reg PF_HYSTERESIS = new Reg { Adr = 0x0226, Num = 2 };
        public static readonly int OFS_PF_HYSTERESIS_CV = 0x0000;
        public static readonly int OFS_PF_HYSTERESIS_CC = 0x0001;
        public static readonly Reg PF_HYSTERESIS_CV = new Reg { Adr = (ushort)(PF_HYSTERESIS.Adr + OFS_PF_HYSTERESIS_CV), Num = 1 };
        public static readonly Reg PF_HYSTERESIS_CC = new Reg { Adr = (ushort)(PF_HYSTERESIS.Adr + OFS_PF_HYSTERESIS_CC), Num = 1 };

        // digital user interface

        public static readonly Reg UNIVERSAL_SELECT = new Reg { Adr = 0x01F4, Num = 2 };
        /// <summary>
        /// UNIVERSAL_SELECT shares base 0x01F4 with MODEL_NAME, giving SELECT1 0x01F4 and SELECT2
        /// 0x01F5.
        /// </summary>
        public static readonly int OFS_UNIVERSAL_SELECT1 = 0x0000;
        public static readonly int OFS_UNIVERSAL_SELECT2 = 0x0001;
        public static readonly Reg UNIVERSAL_SELECT1 = new Reg { Adr = (ushort)(UNIVERSAL_SELECT.Adr + OFS_UNIVERSAL_SELECT1), Num = 1 };
        public static readonly Reg UNIVERSAL_SELECT2 = new Reg { Adr = (ushort)(UNIVERSAL_SELECT.Adr + OFS_UNIVERSAL_SELECT2), Num = 1 };

        public static readonly Reg UNIVERSAL_OUTPUT = new Reg { Adr = 0x024E, Num = 2 };
        public static readonly int OFS_UNIVERSAL_OUTPUT1 = 0x0000;
        public static readonly int OFS_UNIVERSAL_OUTPUT2 = 0x0001;
        /// <summary>
        /// Yields 0x024E for OUTPUT1 and 0x024F for OUTPUT2.
        /// </summary>
        public static readonly Reg UNIVERSAL_OUTPUT1 = new Reg { Adr = (ushort)(UNIVERSAL_OUTPUT.Adr + OFS_UNIVERSAL_OUTPUT1), Num = 1 };
        public static readonly Reg UNIVERSAL_OUTPUT2 = new Reg { Adr = (ushort)(UNIVERSAL_OUTPUT.Adr + OFS_UNIVERSAL_OUTPUT2), Num = 1 };

        // Com configuration

        public static readonly Reg COM_CONFIG_INFO = new Reg { Adr = 0x02BC, Num = 4 };

        /// <summary>
        /// Added to 0x02BC, these give COM_SLAVE_ADDR 0x02BC through COM_RES_DELAY 0x02BF, filling
        /// the Num of 4.
        /// </summary>
        public static readonly int OFS_COM_SLAVE_ADDR = 0x0000;
        public static readonly int OFS_COM_BAUDRATE = 0x0001;
        public static readonly int OFS_COM_PARITY = 0x0002;
        public static readonly int OFS_COM_RES_DELAY = 0x0003;

        public static readonly Reg COM_SLAVE_ADDR = new Reg { Adr = (ushort)(COM_CONFIG_INFO.Adr + OFS_COM_SLAVE_ADDR), Num = 1 };
        public static readonly Reg COM_BAUDRATE = new Reg { Adr = (ushort)(COM_CONFIG_INFO.Adr + OFS_COM_BAUDRATE), Num = 1 };
        public static readonly Reg COM_PARITY = new Reg { Adr = (ushort)(COM_CONFIG_INFO.Adr + OFS_COM_PARITY), Num = 1 };
        public static readonly Reg COM_RES_DELAY = new Reg { Adr = (ushort)(COM_CONFIG_INFO.Adr + OFS_COM_RES_DELAY), Num = 1 };

        /// <summary>
        /// Given as literals rather than derived from COM_CONFIG_INFO, so moving that block does
        /// not move these two.
        /// </summary>
        public static readonly Reg COM_DEFAULT = new Reg { Adr = 0x02D0, Num = 1 };
        public static readonly Reg COM_AUTO_SLAVE = new Reg { Adr = 0x02D1, Num = 1 };

        // ScratchPad

        public static readonly Reg SCRATCH_PAD1 = new Reg { Adr = 0x0320, Num = 15 };
        /// <summary>
        /// SCRATCH_PAD2 at 0x0334 is SCRATCH_PAD1's 0x0320 plus 20; PAD1 with Num 15 ends at
        /// 0x032E.
        /// </summary>
        public static readonly Reg SCRATCH_PAD2 = new Reg { Adr = 0x0334, Num = 15 };

        // Factory Reset

        public static readonly Reg FACTORY_RESET = new Reg { Adr = 0x0384, Num = 1 };

        // Alarm Log Index
        public static readonly Reg LOG_INDEX_RESET = new Reg { Adr = 0x038E, Num = 1 };
    }
}
