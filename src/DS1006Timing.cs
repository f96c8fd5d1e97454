/*
 * Holds fixed timing values and answers per-hardware lookups for FIFO 16-bit access costs and for
 * per-frame handler overheads in the static and dynamic segments. Every lookup method takes an I/O
 * board type and a communication-controller type. Each one first seeds its result with the
 * DS4501/MFR4200 entry, then overwrites it through a nested switch on board and then controller.
 * The static and dynamic frame lookups also branch on whether the frame is XCP and whether the
 * node is a slave prepared for multiple busses, and the dynamic RX lookup also branches on whether
 * payload is considered. There is no state beyond the static fields, so calls may come in any
 * order. Every field is assignable rather than const or readonly, so writing one changes the
 * result of every later read of it.
 */
using System.Linq;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Static and internal, so it is never instantiated and is reachable only from its own
    /// assembly. Its public fields can be read and written anywhere in that assembly. Its private
    /// tables are read only through the lookup methods below.
    /// </summary>
    internal static class DS1006Timing
    {
        #region Interrupts and Idle and TTCPOFFSET
        /// <summary>
        /// Held as an int, unlike most values here, which are doubles. Combining it with a double
        /// promotes it to double, while int-only arithmetic with it drops any fractional part of a
        /// quotient.
        /// </summary>
        static public int FreeSpaceBeforeCycleEnd = 32;

        /// <summary>
        /// Kept as an int while the cycle-start counterpart below is a uint. C# widens an int
        /// combined with a uint to long, so a sum of the two is a long rather than either field's
        /// type.
        /// </summary>
        static public int InterruptsServiceTime = 8;
        /// <summary>
        /// Unsigned, so in unchecked uint-only arithmetic, subtracting a larger value from it wraps
        /// to a large positive number instead of going negative. In a checked context the same
        /// subtraction throws OverflowException.
        /// </summary>
        static public uint CycleStartInterruptsServiceTime = 14;
        /// <summary>
        /// A double scale that does not depend on board or controller type. Like every public field
        /// here it is not readonly, so one assignment at run time replaces it for all readers in
        /// the process, not per call.
        /// </summary>
        static public double HardwareRelatedScaleProTask = 0.336934;
        #endregion Interrupts and Idle and TTCPOFFSET

        #region START
        // Start
        static public double FreeSpaceAfterCycleStartFactor = 6;
        /// <summary>
        /// 36u
        /// </summary>
        static public int InitialGSTWCET = 36;  // µs
        /// <summary>
        /// 6u
        /// </summary>
        static public int InitialCOMWCET = 6; // µs
        #endregion START

        #region SendReceiveMessagesInStaticSegment
        // ----------------------- Static segment RX Handling ------------
        public static double RXSignalFactor = 0.027965;
        /// <summary>
        /// Pairs with RXSignalFactor just above. The RX pair and the TX pair below are single
        /// values that apply whatever board or controller is chosen, unlike the private tables that
        /// the lookup methods switch on.
        /// </summary>
        public static double RXSignalOffset = 0.051020;

        // ----------------------- Static segment TX Handling ------------
        public static double TXSignalFactor = 0.001015;
        /// <summary>
        /// The TX factor (0.001015) is roughly a twenty-seventh of the RX factor (0.027965), while
        /// the two offsets are of similar size. Mixing up the RX and TX pairs therefore changes any
        /// per-signal figure built from them considerably.
        /// </summary>
        public static double TXSignalOffset = 0.030345;

        /// <summary>
        /// A fixed per-frame pack cost for the static segment that does not depend on hardware. The
        /// board- and controller-specific static costs come from StaticTXFrameOverhead instead.
        /// </summary>
        static public double StaticTXFramePackOverhead = 0.080000;
        /// <summary>
        /// The static unpack cost is set above the static pack cost (0.14 against 0.08). The
        /// dynamic-segment pair below uses 0.1 for both directions.
        /// </summary>
        static public double StaticRXFrameUnpackOverhead = 0.140000;
        #endregion SendReceiveMessagesInStaticSegment

        #region SendReceiveMessagesInDynamicSegment
        /// <summary>
        /// The dynamic TX and RX values are equal but live in separate fields. Assigning one leaves
        /// the other at 0.1, so both must be set if they are to stay equal.
        /// </summary>
        static public double DynamicTXFramePackOverhead = 0.100000;
        /// <summary>
        /// Unpack counterpart of the dynamic pack cost above; it is read independently of it.
        /// </summary>
        static public double DynamicRXFrameUnpackOverhead = 0.100000;
        #endregion SendReceiveMessagesInDynamicSegment

        #region Timing 16bit access times
        // ------------------- DS4501 with MFR4200 ------------------
        static private double BlockTX16bitAccessTimeFactor_ds4501_MFR4200 = 1.63872926;
        /// <summary>
        /// Each board/controller combination has four private values here: TX factor, TX offset, RX
        /// factor and RX offset. They are reachable only through the four lookup methods below.
        /// These MFR4200 values are also what those methods return for inputs no case matches.
        /// </summary>
        static private double BlockTX16bitAccessTimeOffset_ds4501_MFR4200 = 0.001450796;

        /// <summary>
        /// The RX factor and offset are separate fields from the TX pair. A new controller
        /// therefore needs entries in all four groups and matching cases in all four methods.
        /// </summary>
        static private double BlockRX16bitAccessTimeFactor_ds4501_MFR4200 = 1.4358484;
        static private double BlockRX16bitAccessTimeOffset_ds4501_MFR4200 = 0.003222149;

        // ------------------- DS4501 with DS4340 controller ----------
        static private double BlockTX16bitAccessTimeFactor_ds4501_ds4340 = 1.560844998;
        /// <summary>
        /// The DS4340 TX offset is more than a hundred times the MFR4200 one (0.181440087 against
        /// 0.001450796), while the factors differ by only about five percent. Falling back to the
        /// MFR4200 entry for an unmatched controller therefore shifts the offset far more,
        /// relatively, than the factor.
        /// </summary>
        static private double BlockTX16bitAccessTimeOffset_ds4501_ds4340 = 0.181440087;

        static private double BlockRX16bitAccessTimeFactor_ds4501_ds4340 = 1.384112044;
        static private double BlockRX16bitAccessTimeOffset_ds4501_ds4340 = 0.092488841;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double BlockTX16bitAccessTimeFactor_ds4505_ds4340 = 0.166125091;
        /// <summary>
        /// The only DS4505 entry. Every DS4505 lookup returns it whatever the controller type,
        /// because the DS4505 branches send both the DS4340 case and their default to these fields.
        /// </summary>
        static private double BlockTX16bitAccessTimeOffset_ds4505_ds4340 = 0.005532091;

        /// <summary>
        /// On every DS4501 entry the RX factor lies a little below the TX factor. Here the DS4505
        /// RX factor (0.622326313) is almost four times its TX factor (0.166125091).
        /// </summary>
        static private double BlockRX16bitAccessTimeFactor_ds4505_ds4340 = 0.622326313;
        static private double BlockRX16bitAccessTimeOffset_ds4505_ds4340 = 0.173944893;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double BlockTX16bitAccessTimeFactor_ds4501_FPGAv11 = 1.544986142;
        /// <summary>
        /// Read only on the DS4501 branch. A DS4505 board paired with FPGAv11 gets the
        /// DS4505/DS4340 values instead.
        /// </summary>
        static private double BlockTX16bitAccessTimeOffset_ds4501_FPGAv11 = 0.165706053;

        static private double BlockRX16bitAccessTimeFactor_ds4501_FPGAv11 = 1.367566166;
        static private double BlockRX16bitAccessTimeOffset_ds4501_FPGAv11 = 0.085454746;

        // ----------------- DS4501 with external ERay (136MHz)--------
        static private double BlockTX16bitAccessTimeFactor_ds4501_ERay = 1.557019765;
        /// <summary>
        /// Like the FPGAv11 entry, read only for a DS4501 board. ExternalERay on a DS4505 returns
        /// the DS4505/DS4340 values, and on any other board it returns the MFR4200 seed.
        /// </summary>
        static private double BlockTX16bitAccessTimeOffset_ds4501_ERay = 0.153672430;

        static private double BlockRX16bitAccessTimeFactor_ds4501_ERay = 1.377313392;
        static private double BlockRX16bitAccessTimeOffset_ds4501_ERay = 0.099952944;
        #endregion Timing 16bit access times

        #region 16BitAccessTimeFactor
        /// <summary>
        /// Returns the FlexRay FIFO 16 bit access time factor
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double BlockTX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            // The seed guarantees a result on every path. It stays in place when the board is
            // neither DS4501 nor DS4505, including an enum value cast from an undefined integer.
            // It also stays when a DS4501 is paired with a controller outside the four listed
            // cases.
            double retVal = BlockTX16bitAccessTimeFactor_ds4501_MFR4200;

            // The board is switched first and the controller second, so one controller can map to
            // different fields on different boards. Example: DS4340 gives 1.560844998 on a DS4501
            // but 0.166125091 on a DS4505.
            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    // This inner switch has no default, so any controller not listed here keeps
                    // the MFR4200 seed set above.
                    switch (CCType)
                    {
                        // Assigns the same value as the seed, so this case changes nothing in the
                        // result; the explicit case keeps MFR4200 listed alongside the other
                        // controllers.
                        case ESupportedCCType.MFR4200:
                            retVal = BlockTX16bitAccessTimeFactor_ds4501_MFR4200;
                            break;
                        case ESupportedCCType.DS4340:
                            retVal = BlockTX16bitAccessTimeFactor_ds4501_ds4340;
                            break;
                        case ESupportedCCType.FPGAv11:
                            retVal = BlockTX16bitAccessTimeFactor_ds4501_FPGAv11;
                            break;
                        case ESupportedCCType.ExternalERay:
                            retVal = BlockTX16bitAccessTimeFactor_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    // This case and the default below assign the same field, so on a DS4505 the
                    // controller type never changes the result. A distinct DS4505 controller value
                    // would need its own field and its own case here.
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            retVal = BlockTX16bitAccessTimeFactor_ds4505_ds4340;
                            break;

                        // Catches MFR4200, FPGAv11, ExternalERay and any other value on a DS4505.
                        // The DS4501 switch, in contrast, has no default and falls back to the
                        // seed.
                        default:
                            retVal = BlockTX16bitAccessTimeFactor_ds4505_ds4340;
                            break;
                    }
                    break;
            }
            // No path through the method throws, so unknown hardware yields a number rather than
            // an exception.
            return retVal;
        }
        #endregion 16BitAccessTimeFactor

        #region 16BitAccessTimeOffset
        /// <summary>
        /// Returns the FlexRay FIFO 16 bit access time offset
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double BlockTX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            // Mirrors the factor lookup branch for branch, so for any input pair it returns the
            // offset stored for the same combination the factor method picks. Keep the two
            // switches identical when adding hardware, or factor and offset would come from
            // different combinations.
            double retVal = BlockTX16bitAccessTimeOffset_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = BlockTX16bitAccessTimeOffset_ds4501_MFR4200;
                            break;
                        case ESupportedCCType.DS4340:
                            // Example: DS4501 with DS4340 returns 0.181440087, matching the factor
                            // 1.560844998 from the method above.
                            retVal = BlockTX16bitAccessTimeOffset_ds4501_ds4340;
                            break;
                        case ESupportedCCType.FPGAv11:
                            retVal = BlockTX16bitAccessTimeOffset_ds4501_FPGAv11;
                            break;
                        case ESupportedCCType.ExternalERay:
                            retVal = BlockTX16bitAccessTimeOffset_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            retVal = BlockTX16bitAccessTimeOffset_ds4505_ds4340;
                            break;

                        // Same fallback as the factor method: any controller on a DS4505 yields
                        // 0.005532091.
                        default:
                            retVal = BlockTX16bitAccessTimeOffset_ds4505_ds4340;
                            break;
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the FlexRay FIFO 16 bit access time factor
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double BlockRX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            // Reads the BlockRX fields; its seed is the RX MFR4200 factor 1.4358484, not the TX
            // one, so an unmatched input still gets an RX value.
            double retVal = BlockRX16bitAccessTimeFactor_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    // Example: ExternalERay on a DS4501 returns 1.377313392. On a DS4505 the same
                    // controller reaches the default branch below and returns 0.622326313.
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = BlockRX16bitAccessTimeFactor_ds4501_MFR4200;
                            break;
                        case ESupportedCCType.DS4340:
                            retVal = BlockRX16bitAccessTimeFactor_ds4501_ds4340;
                            break;
                        case ESupportedCCType.FPGAv11:
                            retVal = BlockRX16bitAccessTimeFactor_ds4501_FPGAv11;
                            break;
                        case ESupportedCCType.ExternalERay:
                            retVal = BlockRX16bitAccessTimeFactor_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            retVal = BlockRX16bitAccessTimeFactor_ds4505_ds4340;
                            break;

                        // Same controller-independent result for DS4505 as in the TX lookups.
                        default:
                            retVal = BlockRX16bitAccessTimeFactor_ds4505_ds4340;
                            break;
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the FlexRay FIFO 16 bit access time offset
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double BlockRX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
        {
            // Together with the three lookups above, this returns a complete factor/offset set for
            // TX and RX from the same board and controller arguments, all with the same fallback
            // rules.
            double retVal = BlockRX16bitAccessTimeOffset_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = BlockRX16bitAccessTimeOffset_ds4501_MFR4200;
                            break;
                        // Example: DS4501 with DS4340 returns 0.092488841, paired with the RX
                        // factor 1.384112044.
                        case ESupportedCCType.DS4340:
                            retVal = BlockRX16bitAccessTimeOffset_ds4501_ds4340;
                            break;
                        case ESupportedCCType.FPGAv11:
                            retVal = BlockRX16bitAccessTimeOffset_ds4501_FPGAv11;
                            break;
                        case ESupportedCCType.ExternalERay:
                            retVal = BlockRX16bitAccessTimeOffset_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            retVal = BlockRX16bitAccessTimeOffset_ds4505_ds4340;
                            break;

                        default:
                            // Any controller on a DS4505 yields 0.173944893.
                            retVal = BlockRX16bitAccessTimeOffset_ds4505_ds4340;
                            break;
                    }
                    break;
            }
            return retVal;
        }
        #endregion 16BitAccessTimeOffset

        #region Static TX/RX
        // StaticTXFrameOverhead
        #region Overhead values for sending frames in the static segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double StaticTXFrameOverhead_ds4501_MFR4200 = 9.229306195;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double StaticTXFrameOverhead_ds4501_ds4340 = 9.594280050;
        /// <summary>
        /// A separate value for a slave prepared for multiple busses. It is 12.59641899 −
        /// 9.594280050 = 3.00213894 above the plain DS4340 value. The static lookup picks these
        /// variants only for DS4340 and FPGAv11; MFR4200 and ExternalERay have none.
        /// </summary>
        static private double StaticTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 12.59641899;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double StaticTXFrameOverhead_ds4505_ds4340 = 2.748426000;
        /// <summary>
        /// The DS4505 slave variant adds 4.175736 − 2.748426 = 1.42731 to the plain value, a
        /// smaller step than on the DS4501 combinations.
        /// </summary>
        static private double StaticTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 4.175736;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double StaticTXFrameOverhead_ds4501_FPGAv11 = 9.905566440;
        /// <summary>
        /// On the DS4501 the FPGAv11 slave variant adds 12.99514632 − 9.90556644 = 3.08957988 to
        /// the plain value.
        /// </summary>
        static private double StaticTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 12.99514632;

        // ------------------- DS4501 with external ERay (136MHz) ----------
        static private double StaticTXFrameOverhead_ds4501_ERay = 7.212396600;
        #endregion Overhead values for sending frames in the static segment

        #region Overhead values for sending frames in the XCP static segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double StaticTX_XCP_FrameOverhead_ds4501_MFR4200 = 9.229306195;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double StaticTX_XCP_FrameOverhead_ds4501_ds4340 = 9.59428005;
        /// <summary>
        /// Every XCP static TX value equals its plain counterpart above, so at present the XCPFrame
        /// flag does not change the result of StaticTXFrameOverhead. The tables are separate
        /// fields, so editing one leaves the other unchanged.
        /// </summary>
        static private double StaticTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 12.59641899;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double StaticTX_XCP_FrameOverhead_ds4505_ds4340 = 2.748426;
        /// <summary>
        /// Equal to the plain DS4505 slave value 4.175736; written without trailing zeros, which
        /// does not change the double.
        /// </summary>
        static private double StaticTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 4.175736;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double StaticTX_XCP_FrameOverhead_ds4501_FPGAv11 = 9.90556644;
        /// <summary>
        /// Equal to the plain DS4501 FPGAv11 slave value above.
        /// </summary>
        static private double StaticTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 12.99514632;

        // ------------------- DS4501 with external ERay (136MHz) ----------
        static private double StaticTX_XCP_FrameOverhead_ds4501_ERay = 7.2123966;
        #endregion Overhead values for sending frames in the XCP static segment

        // StaticRXFrameOverhead
        #region Overhead values for receiving frames in the static segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double StaticRXFrameOverhead_ds4501_MFR4200 = 7.590486145;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double StaticRXFrameOverhead_ds4501_ds4340 = 11.09534952;
        /// <summary>
        /// For DS4340 on a DS4501, static RX exceeds static TX by 11.09534952 − 9.594280050 =
        /// 1.50106947, and the slave variants keep about the same gap. MFR4200 is the reverse: RX
        /// 7.590486145 is below TX 9.229306195.
        /// </summary>
        static private double StaticRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 14.09748846;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double StaticRXFrameOverhead_ds4505_ds4340 = 3.462081;
        /// <summary>
        /// The DS4505 slave step for RX is 4.889391 − 3.462081 = 1.42731, the same step as for TX.
        /// </summary>
        static private double StaticRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 4.889391;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double StaticRXFrameOverhead_ds4501_FPGAv11 = 11.45035638;
        /// <summary>
        /// The FPGAv11 slave step for RX is 14.53993626 − 11.45035638 = 3.08957988, the same step
        /// as for TX.
        /// </summary>
        static private double StaticRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 14.53993626;

        // ------------------ DS4501 with external ERay (136MHz) -----------
        static private double StaticRXFrameOverhead_ds4501_ERay = 13.32843774;
        #endregion Overhead values for receiving frames in the static segment

        #region Overhead values for receiving frames in the XCP static segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double StaticRX_XCP_FrameOverhead_ds4501_MFR4200 = 7.590486145;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double StaticRX_XCP_FrameOverhead_ds4501_ds4340 = 11.09534952;
        /// <summary>
        /// As on the TX side, each XCP static RX value equals its plain counterpart, so XCPFrame
        /// currently does not change the result of StaticRXFrameOverhead.
        /// </summary>
        static private double StaticRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 14.09748846;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double StaticRX_XCP_FrameOverhead_ds4505_ds4340 = 3.462081;
        /// <summary>
        /// Equal to the plain DS4505 RX slave value.
        /// </summary>
        static private double StaticRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 4.889391;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double StaticRX_XCP_FrameOverhead_ds4501_FPGAv11 = 11.45035638;
        /// <summary>
        /// Equal to the plain DS4501 FPGAv11 RX slave value.
        /// </summary>
        static private double StaticRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 14.53993626;

        // ------------------ DS4501 with external ERay (136MHz) -----------
        static private double StaticRX_XCP_FrameOverhead_ds4501_ERay = 13.32843774;
        #endregion Overhead values for receiving frames in the XCP static segment

        #region Overhead values for sending frames in the static segment
        /// <summary>
        /// Returns the TX overhead during TX handler execution, 
        /// i.e. copy (supposedly the buffer to send) to a FlexRay FIFO
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double StaticTXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                   ESupportedCCType CCType,
                                                   bool XCPFrame,
                                                   bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // The seed picks the XCP or plain DS4501/MFR4200 entry by XCPFrame alone. It is
            // returned for an unlisted board, or for an unlisted controller on a DS4501. The slave
            // flag plays no part in the seed.
            double retVal = XCPFrame ? StaticTX_XCP_FrameOverhead_ds4501_MFR4200 : StaticTXFrameOverhead_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    // Only DS4340 and FPGAv11 read IsPreparedForMultipleBussesOnCNAndIsSlave.
                    // MFR4200 and ExternalERay hold one value per XCP setting.
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = XCPFrame ? StaticTX_XCP_FrameOverhead_ds4501_MFR4200 : StaticTXFrameOverhead_ds4501_MFR4200;
                            break;
                        case ESupportedCCType.DS4340:
                            // The four branches cover all four combinations of the two flags, so
                            // exactly one assignment runs. Example: XCPFrame false with the slave
                            // flag true reaches the third branch and returns 12.59641899; with the
                            // slave flag false it returns 9.594280050.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4501_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticTXFrameOverhead_ds4501_ds4340;
                            }
                            break;
                        case ESupportedCCType.FPGAv11:
                            // Same four-way pattern as DS4340. Example: both flags true returns
                            // 12.99514632, and both false returns 9.905566440.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4501_FPGAv11;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticTXFrameOverhead_ds4501_FPGAv11;
                            }
                            break;
                        case ESupportedCCType.ExternalERay:
                            // Ignores the slave flag. Since both ExternalERay fields hold the same
                            // number, this returns 7.2123966 either way.
                            retVal = XCPFrame ? StaticTX_XCP_FrameOverhead_ds4501_ERay : StaticTXFrameOverhead_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            // Example: a plain frame with the slave flag true returns 4.175736;
                            // with the flag false it returns 2.748426.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4505_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticTXFrameOverhead_ds4505_ds4340;
                            }
                            break;

                        // Unlike the DS4340 case above, this fallback ignores the slave flag and
                        // always takes a non-slave DS4505 value. Any other controller on a DS4505
                        // with the slave flag set therefore returns 2.748426 rather than 4.175736.
                        default:
                            retVal = XCPFrame ? StaticTX_XCP_FrameOverhead_ds4505_ds4340 : StaticTXFrameOverhead_ds4505_ds4340;
                            break;
                    }
                    break;
            }

            // Like the access-time lookups, no path throws; every input combination yields one of
            // the table values.
            return retVal;
        }

        /// <summary>
        /// Returns the RX overhead during RX handler execution, 
        /// i.e. copy (supposedly to the output buffer) from a FlexRay FIFO
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double StaticRXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                   ESupportedCCType CCType,
                                                   bool XCPFrame,
                                                   bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // Same selection logic as StaticTXFrameOverhead but reading the RX tables. Changing
            // the cases in one method without the other makes TX and RX cover different hardware.
            double retVal = XCPFrame ? StaticRX_XCP_FrameOverhead_ds4501_MFR4200 : StaticRXFrameOverhead_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = XCPFrame ? StaticRX_XCP_FrameOverhead_ds4501_MFR4200 : StaticRXFrameOverhead_ds4501_MFR4200;
                            break;
                        case ESupportedCCType.DS4340:
                            // Example: on a DS4501 with DS4340, a plain frame returns 11.09534952
                            // with the slave flag false and 14.09748846 with it true.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4501_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticRXFrameOverhead_ds4501_ds4340;
                            }
                            break;
                        case ESupportedCCType.FPGAv11:
                            // Example: an XCP frame with the slave flag true returns 14.53993626.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4501_FPGAv11;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticRXFrameOverhead_ds4501_FPGAv11;
                            }
                            break;
                        case ESupportedCCType.ExternalERay:
                            // Returns 13.32843774 whatever XCPFrame is, because the XCP and plain
                            // ExternalERay RX fields hold the same value.
                            retVal = XCPFrame ? StaticRX_XCP_FrameOverhead_ds4501_ERay : StaticRXFrameOverhead_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            // Example: both flags false returns 3.462081, and a plain frame with
                            // the slave flag true returns 4.889391.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4505_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = StaticRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = StaticRXFrameOverhead_ds4505_ds4340;
                            }
                            break;

                        default:
                            // Like the TX fallback, this branch ignores the slave flag, so any
                            // non-DS4340 controller on a DS4505 returns 3.462081.
                            retVal = XCPFrame ? StaticRX_XCP_FrameOverhead_ds4505_ds4340 : StaticRXFrameOverhead_ds4505_ds4340;
                            break;
                    }
                    break;
            }

            // Every branch above assigns from one of the RX tables only.
            return retVal;
        }
        #endregion Overhead values for sending frames in the static segment
        #endregion Static TX/RX

        #region Dynamic TX/RX
        // DynamicTXFrameOverhead
        #region Overhead values for sending frames in the dynamic segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double DynamicTXFrameOverhead_ds4501_MFR4200 = 14.85276867;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double DynamicTXFrameOverhead_ds4501_ds4340 = 11.6501170E+0;
        /// <summary>
        /// The field above, written with an E+0 exponent, is simply 11.650117, since E+0 multiplies
        /// by one. This slave variant is 14.80236288 − 11.650117 = 3.15224588 larger.
        /// </summary>
        static private double DynamicTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 14.80236288;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double DynamicTXFrameOverhead_ds4505_ds4340 = 3.6351850500E+0;
        /// <summary>
        /// 3.6351850500E+0 above equals 3.63518505. The slave variant is 5.13386055 − 3.63518505 =
        /// 1.4986755 larger.
        /// </summary>
        static private double DynamicTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 5.13386055;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double DynamicTXFrameOverhead_ds4501_FPGAv11 = 12.02287420E+0;
        /// <summary>
        /// 12.02287420E+0 above equals 12.0228742. The slave variant adds 15.26693307 − 12.0228742
        /// = 3.24405887.
        /// </summary>
        static private double DynamicTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 15.26693307;

        // ------------------ DS4501 with external ERay (136MHz) ----------
        static private double DynamicTXFrameOverhead_ds4501_ERay = 9.205683921;
        #endregion Overhead values for sending frames in the dynamic segment

        // DynamicTXFrameOverhead
        #region Overhead values for sending frames in the XCP dynamic segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double DynamicTX_XCP_FrameOverhead_ds4501_MFR4200 = 18.85479120;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double DynamicTX_XCP_FrameOverhead_ds4501_ds4340 = 22.58260786;
        /// <summary>
        /// Unlike the static tables, XCP dynamic TX values differ from the plain ones. For DS4501
        /// with DS4340, 22.58260786 against 11.650117 means XCPFrame nearly doubles the dynamic TX
        /// result.
        /// </summary>
        static private double DynamicTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 27.08581627;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double DynamicTX_XCP_FrameOverhead_ds4505_ds4340 = 5.901826;
        /// <summary>
        /// On the DS4505 an XCP frame costs 5.901826 against 3.63518505 for a plain frame. The
        /// slave variant adds a further 8.042791 − 5.901826 = 2.140965.
        /// </summary>
        static private double DynamicTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 8.042791;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11 = 23.32526396;
        /// <summary>
        /// For XCP frames the FPGAv11 slave step on a DS4501 is 27.95963378 − 23.32526396 =
        /// 4.63436982.
        /// </summary>
        static private double DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 27.95963378;

        // ------------------ DS4501 with external ERay (136MHz) ----------
        static private double DynamicTX_XCP_FrameOverhead_ds4501_ERay = 23.73245448;
        #endregion Overhead values for sending frames in the XCP dynamic segment

        // DynamicRXFrameOverhead
        #region Overhead values for receiving frames in the dynamic segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double DynamicRXFrameOverhead_ds4501_MFR4200 = 7.590486145;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double DynamicRXFrameOverhead_ds4501_ds4340 = 11.09534952;
        /// <summary>
        /// The plain dynamic RX values equal the plain static RX values entry for entry. They sit
        /// in their own fields, so DynamicRXFrameOverhead and StaticRXFrameOverhead can be retuned
        /// independently.
        /// </summary>
        static private double DynamicRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 14.09748846;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double DynamicRXFrameOverhead_ds4505_ds4340 = 3.462081;
        /// <summary>
        /// Equal to the static DS4505 RX slave value 4.889391.
        /// </summary>
        static private double DynamicRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 4.889391;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double DynamicRXFrameOverhead_ds4501_FPGAv11 = 11.45035638;
        /// <summary>
        /// Equal to the static DS4501 FPGAv11 RX slave value.
        /// </summary>
        static private double DynamicRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 14.53993626;

        // ------------------ DS4501 with external ERay (136MHz) -----------
        static private double DynamicRXFrameOverhead_ds4501_ERay = 13.32843774;
        #endregion Overhead values for receiving frames in the dynamic segment

        // DynamicRXFrameOverhead
        #region Overhead values for receiving frames in the XCP dynamic segment

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double DynamicRX_XCP_FrameOverhead_ds4501_MFR4200 = 9.026543845;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double DynamicRX_XCP_FrameOverhead_ds4501_ds4340 = 12.59641899;
        /// <summary>
        /// Every XCP dynamic RX value except MFR4200 equals its counterpart in the variable-length
        /// table below; for MFR4200 they are 9.026543845 here and 9.0218709 there. For the other
        /// combinations, an XCP frame and a plain frame with ConsiderPayload set give the same
        /// number.
        /// </summary>
        static private double DynamicRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 15.59855793;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double DynamicRX_XCP_FrameOverhead_ds4505_ds4340 = 4.175736;
        /// <summary>
        /// DS4505 XCP RX slave step: 5.603046 − 4.175736 = 1.42731.
        /// </summary>
        static private double DynamicRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 5.603046;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11 = 12.99514632;
        /// <summary>
        /// DS4501 FPGAv11 XCP RX slave step: 16.0847262 − 12.99514632 = 3.08957988.
        /// </summary>
        static private double DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 16.0847262;

        // ------------------ DS4501 with external ERay (136MHz) -----------
        static private double DynamicRX_XCP_FrameOverhead_ds4501_ERay = 14.88335916;
        #endregion Overhead values for receiving frames in the XCP dynamic segment

        // Dynamic RXFrameOverhead with variable length        
        #region Overhead values for receiving frames in the dynamic segment with Variable length

        // ------------------ DS4501 with MFR4200 ---------------------
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200 = 9.0218709;

        // ------------------ DS4501 with DS4340 controller -----------
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340 = 12.59641899;
        /// <summary>
        /// Read only when XCPFrame is false and ConsiderPayload is true; the slave variant is
        /// selected by the third flag.
        /// </summary>
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340_SlaveMultipleBusses = 15.59855793;

        // ------------------- DS4505 with DS4340 controller ----------
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340 = 4.175736;
        /// <summary>
        /// Equal to the DS4505 XCP RX slave value above.
        /// </summary>
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340_SlaveMultipleBusses = 5.603046;

        // ------------------ DS4501 with FPGAv11 ---------------------
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11 = 12.99514632;
        /// <summary>
        /// Equal to the DS4501 FPGAv11 XCP RX slave value above.
        /// </summary>
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 16.0847262;

        // ------------------ DS4501 with external ERay (136MHz) -----------
        static private double DynamicRXFrameWithVariableLengthOverhead_ds4501_ERay = 14.88335916;
        #endregion Overhead values for receiving frames in the dynamic segment

        #region Overhead values for handling the DynamicTX channel

        #region routines

        #region TX overhead
        /// <summary>
        /// Returns the TX overhead during TX handler execution, 
        /// i.e. copy (supposedly the buffer to send) to a FlexRay FIFO
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double DynamicTXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                    ESupportedCCType CCType,
                                                    bool XCPFrame,
                                                    bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // Same selection shape as StaticTXFrameOverhead, over the dynamic TX tables. The seed
            // is DS4501/MFR4200: 18.85479120 for XCP frames and 14.85276867 otherwise.
            double retVal = XCPFrame ? DynamicTX_XCP_FrameOverhead_ds4501_MFR4200 : DynamicTXFrameOverhead_ds4501_MFR4200;

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    // For MFR4200 only XCPFrame decides, and it returns the same pair as the seed.
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            retVal = XCPFrame ? DynamicTX_XCP_FrameOverhead_ds4501_MFR4200 : DynamicTXFrameOverhead_ds4501_MFR4200;
                            break;

                        case ESupportedCCType.DS4340:
                            // The four branches cover every combination of XCPFrame and the slave
                            // flag. Example: both true returns 27.08581627, and both false returns
                            // 11.650117.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4501_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = DynamicTXFrameOverhead_ds4501_ds4340;
                            }
                            break;

                        case ESupportedCCType.FPGAv11:
                            // Example: a plain frame with the slave flag true returns 15.26693307;
                            // an XCP frame without it returns 23.32526396.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = DynamicTXFrameOverhead_ds4501_FPGAv11;
                            }
                            break;

                        case ESupportedCCType.ExternalERay:
                            // Ignores the slave flag: 23.73245448 for XCP frames, 9.205683921
                            // otherwise.
                            retVal = XCPFrame ? DynamicTX_XCP_FrameOverhead_ds4501_ERay : DynamicTXFrameOverhead_ds4501_ERay;
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            // Example: an XCP frame with the slave flag true returns 8.042791, and
                            // a plain frame with both flags false returns 3.63518505.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4505_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = DynamicTXFrameOverhead_ds4505_ds4340;
                            }
                            break;

                        default:
                            // Like the static fallbacks, this ignores the slave flag. Any other
                            // controller on a DS4505 returns 5.901826 or 3.63518505 by XCPFrame
                            // alone.
                            retVal = XCPFrame ? DynamicTX_XCP_FrameOverhead_ds4505_ds4340 : DynamicTXFrameOverhead_ds4505_ds4340;
                            break;
                    }
                    break;
            }

            // The #endregion directive after this return sits inside the method body. Region
            // directives only affect editor folding, so its position has no effect on compiled
            // behaviour.
            return retVal;
            #endregion TX overhead
        }
        #endregion routines


        #region RX
        /// <summary>
        /// Returns the RX overhead during handling dynamic messages (RX), 
        /// i.e. copy (supposedly to the output buffer) from a FlexRay FIFO
        /// </summary>
        /// <param name="IOBoardType"></param>
        /// <param name="CCType"></param>
        /// <returns></returns>
        public static double DynamicRXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                    ESupportedCCType CCType,
                                                    bool XCPFrame,
                                                    bool ConsiderPayload,
                                                    bool IsPreparedForMultipleBussesOnCNAndIsSlave)
        {
            // Takes one more flag than the other lookups: ConsiderPayload selects the
            // variable-length table over the plain one, but only for non-XCP frames. XCPFrame is
            // tested first in the seed and in every branch.
            double retVal = XCPFrame ? DynamicRX_XCP_FrameOverhead_ds4501_MFR4200
                                     : (ConsiderPayload ? DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200 : DynamicRXFrameOverhead_ds4501_MFR4200);

            switch (IOBoardType)
            {
                case ESupportedIOBoardType.DS4501:
                    switch (CCType)
                    {
                        case ESupportedCCType.MFR4200:
                            // MFR4200 ignores the slave flag and tests XCP first, then payload.
                            // Example: XCPFrame false and ConsiderPayload true give 9.0218709, and
                            // ConsiderPayload false gives 7.590486145.
                            if (XCPFrame)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_MFR4200;
                            }
                            else if (!ConsiderPayload)
                            {
                                retVal = DynamicRXFrameOverhead_ds4501_MFR4200;
                            }
                            else
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200;
                            }
                            break;

                        case ESupportedCCType.DS4340:
                            // Six branches cover the eight combinations of the three flags. When
                            // XCPFrame is true ConsiderPayload is never read, so each of the first
                            // two branches absorbs two combinations. Example: XCPFrame false,
                            // ConsiderPayload true and slave flag true reach the fourth branch and
                            // return 15.59855793.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340;
                            }
                            else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                // Reached only when all three flags are false, returning
                                // 11.09534952.
                                retVal = DynamicRXFrameOverhead_ds4501_ds4340;
                            }
                            break;

                        case ESupportedCCType.FPGAv11:
                            // Same six-branch order as DS4340. Example: a plain frame with
                            // ConsiderPayload true and the slave flag false returns 12.99514632.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11;
                            }
                            else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = DynamicRXFrameOverhead_ds4501_FPGAv11;
                            }
                            break;

                        case ESupportedCCType.ExternalERay:
                            // Ignores the slave flag. XCP frames and variable-length frames both
                            // return 14.88335916, and other plain frames return 13.32843774.
                            if (XCPFrame)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4501_ERay;
                            }
                            else if (!ConsiderPayload)
                            {
                                retVal = DynamicRXFrameOverhead_ds4501_ERay;
                            }
                            else
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4501_ERay;
                            }
                            break;
                    }
                    break;

                case ESupportedIOBoardType.DS4505:
                    switch (CCType)
                    {
                        case ESupportedCCType.DS4340:
                            // Example: an XCP frame without the slave flag returns 4.175736, and a
                            // plain frame with payload and the slave flag returns 5.603046.
                            if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4505_ds4340;
                            }
                            else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340;
                            }
                            else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
                            {
                                retVal = DynamicRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                            }
                            else
                            {
                                retVal = DynamicRXFrameOverhead_ds4505_ds4340;
                            }
                            break;

                        default:
                            // Like the TX fallback this ignores the slave flag, but it still
                            // honours XCPFrame and ConsiderPayload. A non-XCP frame with payload
                            // gives 4.175736 for any non-DS4340 controller on a DS4505.
                            if (XCPFrame)
                            {
                                retVal = DynamicRX_XCP_FrameOverhead_ds4505_ds4340;
                            }
                            else if (!ConsiderPayload)
                            {
                                retVal = DynamicRXFrameOverhead_ds4505_ds4340;
                            }
                            else
                            {
                                retVal = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340;
                            }
                            break;
                    }
                    break;
            }

            // As in the other lookups, every path ends here with a table value and none throws,
            // whatever flag combination or enum value is passed.
            return retVal;
        }
        #endregion RX with or without application payload
        #endregion Overhead values for handling the dynamic channel
        #endregion Dynamic TX/RX
    }
}
