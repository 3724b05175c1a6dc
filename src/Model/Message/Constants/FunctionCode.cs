/*
 * Names the Modbus function codes, each byte value tagged with a send length and a receive length
 * attribute; the declaration order does not follow the numeric codes.
 */
namespace Communicator.Model.Message.Constants
{
    public enum FunctionCode
    {
        [SendLength(5)]
        [RcvLength(2)]
        READ_INPUT_STS = 0x02,
        [SendLength(5)]
        [RcvLength(2)]
        READ_INPUT_REG = 0x04,
        [SendLength(5)]
        [RcvLength(2)]
        READ_COIL_STS = 0x01,
        [SendLength(5)]
        [RcvLength(5)]
        FORCE_SINGLE_COIL = 0x05,
        /// <summary>
        /// Send length 6 equals FC_SIZE + ADR_SIZE + REG_NUM_SIZE + BYTE_NUM_SIZE (1 + 2 + 2 + 1),
        /// one more than the 5 of the single-value codes.
        /// </summary>
        [SendLength(6)]
        [RcvLength(5)]
        FORCE_MULTI_COIL = 0x0F,
        [SendLength(5)]
        [RcvLength(2)]
        READ_HOLD_REG = 0x03,
        [SendLength(5)]
        [RcvLength(5)]
        PRESET_SIGNLE_REG = 0x06,
        [SendLength(6)]
        [RcvLength(5)]
        PRESET_MULTI_REG = 0x10,
        [SendLength(5)]
        [RcvLength(5)]
        DIAG = 0x08,
        [SendLength(1)]
        [RcvLength(5)]
        FETCH_EVENT_CNT = 0x0B,
        [SendLength(1)]
        [RcvLength(8)]
        FETCH_EVENT_LOG = 0x0C,
        [SendLength(1)]
        [RcvLength(1)]
        REPORT_SLV_ID = 0x11
    }
}
