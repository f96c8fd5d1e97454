using System.Linq;


using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;



namespace torneTec.FlexRayMM.FlexRayConfigurationManager

{
    /// <summary>

    /// Contains timing values (execution times) for a sequence of actions within the

    /// DAQ and stimulation process of the SCALEXIO I/O system.

    /// All timing values are given in µs.

    /// </summary>

    /// <remarks>This static class contains so-called magic values, i.e. values that may

    /// not be retrieved from any other place. These values must be measured or computed in

    /// order to provide realistic simulation of the real world behaviour.

    /// This static class needs separate attention if DAQ and/or stimulation will be

    /// completely reimplemented.</remarks>

    static class SCALEXIOTiming

    {

        /// <summary>

        /// Time required to free up ERay tx buffer 1 and 2 when cycle start interrupt arrives at FRTF.

        /// </summary>

        public static int FreeSpaceBeforeCycleEnd = 32;



        /// <summary>

        /// Time required when interrupts of the configured interruptserviceroutines occur at FRTF; this value 

        /// is added to the WCET of the largest FrameCount+StandByFrameCount ISR (cycle start, rx tasks, nSegmentedInProc).

        /// </summary>

        public static int InterruptsServiceTime = 16;

        /// <summary>
        /// Holds the same 16 µs as InterruptsServiceTime but is a separate uint field, so changing
        /// one does not change the other, and it cannot hold a negative time.
        /// </summary>
        public static uint CycleStartInterruptsServiceTime = 16;



        /// <summary>

        /// Time required when an interrupt of the GST (guard segment notification) interruptserviceroutine occurs at FRTF.

        /// </summary>

        public static int InitialGSTWCET = 32;



        /// <summary>

        /// During off-line calculation of Bus Transfer intervals, the calculated time is multiplied with this factor.

        /// </summary>

        public static double HardwareRelatedScaleProTask = 0.511225;



        /// <summary>

        /// Multiplication factor that must be applied to the time duration required to acommodate the

        /// longest task executed in the last slot of cycle index 31.

        /// </summary>

        public static double FreeSpaceAfterCycleStartFactor = 3.0;



        /// <summary>
        /// Execution time in µs, like the other values in this class. As with every public field
        /// here, it is neither const nor readonly. Any caller can overwrite it, and the new value
        /// is then seen by all users for the rest of the process.
        /// </summary>
        public static int InitialCOMWCET = 19;



        /// <summary>

        /// Time required to process RX-Signals.

        /// </summary>

        public static double RXSignalFactor = 0.027965;



        /// <summary>

        /// Time required to process RX-Signals.

        /// </summary>

        public static double RXSignalOffset = 0.05102;



        /// <summary>

        /// Time required to process TX-Signals.

        /// </summary>

        public static double TXSignalFactor = 0.001015;



        /// <summary>

        /// Time required to process TX-Signals.

        /// </summary>

        public static double TXSignalOffset = 0.030345;



        /// <summary>

        /// Time required to pack the TX-Frame for TX over FlexRay (static channel).

        /// </summary>

        public static double StaticTXFramePackOverhead = 0.08;



        /// <summary>

        /// Time required to unpack the RX-Frame for RX over FlexRay (static channel).

        /// </summary>

        public static double StaticRXFrameUnpackOverhead = 0.14;



        /// <summary>

        /// Time required to pack the TX-Frame for TX over FlexRay (dynamic channel).

        /// </summary>

        public static double DynamicTXFramePackOverhead = 0.1;



        /// <summary>

        /// Time required to unpack the RX-Frame for RX over FlexRay (dynamic channel).

        /// </summary>

        public static double DynamicRXFrameUnpackOverhead = 0.1;







        /// <summary>

        /// Gets the factor of access time of one 16 bit TX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <returns>The access time of one 16 bit TX block</returns>

        public static double BlockTX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)

        {

            // Only the ds2671_ds4340 board looks at the controller type. Every other board gets
            // the ds2671 ERay factor of 0.026 whatever CCType is. The same board-then-controller
            // selection is repeated in every method below, so a new value set has to be wired into
            // each of them.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                // ds4340 is the only controller with a value of its own, and that value is 0.0.
                // ds3342, ERay and any unlisted enum value all share the ERay factor of 0.026.
                switch (CCType)

                {
                    case ESupportedCCType.ds3342:

                        return BlockTX16bitAccessTimeFactor_ds2671_ERay;

                    case ESupportedCCType.ds4340:

                        return BlockTX16bitAccessTimeFactor_ds2671_ds4340;

                    case ESupportedCCType.ERay:

                        return BlockTX16bitAccessTimeFactor_ds2671_ERay;

                    default:

                        return BlockTX16bitAccessTimeFactor_ds2671_ERay;

                }

            }

            // Fallback for every board other than ds2671_ds4340. It returns the ERay factor even
            // when CCType is ds4340.
            return BlockTX16bitAccessTimeFactor_ds2671_ERay;

        }



        /// <summary>

        /// Gets the offset of access time of one 16 bit TX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <returns>The access time of one 16 bit TX block</returns>

        public static double BlockTX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)

        {

            // Both value sets hold an offset of 0.0, so this method returns 0.0 for every
            // combination of inputs as long as those fields keep their current values.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                // Only ds4340 has its own entry. ds3342 and unlisted values reuse the ERay offset.
                switch (CCType)
                {

                    case ESupportedCCType.ds3342:

                        return BlockTX16bitAccessTimeOffset_ds2671_ERay;

                    case ESupportedCCType.ds4340:

                        return BlockTX16bitAccessTimeOffset_ds2671_ds4340;

                    case ESupportedCCType.ERay:

                        return BlockTX16bitAccessTimeOffset_ds2671_ERay;

                    default:

                        return BlockTX16bitAccessTimeOffset_ds2671_ERay;

                }

            }

            // Fallback for any other board: the ERay offset.
            return BlockTX16bitAccessTimeOffset_ds2671_ERay;

        }



        /// <summary>

        /// Gets the factor of access time of one 16 bit RX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <returns>The access time of one 16 bit RX block</returns>

        public static double BlockRX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)

        {

            // Same selection as for TX. The result is 0.026 everywhere except for the
            // ds2671_ds4340 board with a ds4340 controller, which gives 0.0.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                // ds3342 has no RX factor of its own and shares the ERay one.
                switch (CCType)

                {

                    case ESupportedCCType.ds3342:

                        return BlockRX16bitAccessTimeFactor_ds2671_ERay;

                    case ESupportedCCType.ds4340:

                        return BlockRX16bitAccessTimeFactor_ds2671_ds4340;

                    case ESupportedCCType.ERay:

                        return BlockRX16bitAccessTimeFactor_ds2671_ERay;

                    default:

                        return BlockRX16bitAccessTimeFactor_ds2671_ERay;

                }

            }

            return BlockRX16bitAccessTimeFactor_ds2671_ERay;

        }



        /// <summary>

        /// Gets the offset of access time of one 16 bit RX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <returns>The access time of one 16 bit RX block</returns>

        public static double BlockRX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)

        {

            // Like the TX offset, both sets hold 0.0, so the result is 0.0 for every input with
            // the current values.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                // ds3342 and unlisted controllers reuse the ERay offset.
                switch (CCType)

                {

                    case ESupportedCCType.ds3342:

                        return BlockRX16bitAccessTimeOffset_ds2671_ERay;

                    case ESupportedCCType.ds4340:

                        return BlockRX16bitAccessTimeOffset_ds2671_ds4340;

                    case ESupportedCCType.ERay:

                        return BlockRX16bitAccessTimeOffset_ds2671_ERay;

                    default:

                        return BlockRX16bitAccessTimeOffset_ds2671_ERay;

                }

            }

            return BlockRX16bitAccessTimeOffset_ds2671_ERay;

        }



        /// <summary>

        /// Gets the static time of one 16 bit static TX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <param name="XCPFrame">is xcp frame or not</param>

        /// <returns>The static time of one 16 bit static TX block</returns>

        public static double StaticTXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame)

        {

            // The board is checked first, then the controller, then XCPFrame. In the ERay set the
            // XCP and non-XCP values are both 1.4151 µs, and in the ds4340 set both are 0.
            // XCPFrame therefore changes the result only once those pairs are given different
            // values.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                switch (CCType)

                {

                    // ds3342 reuses the ERay values for both XCP and non-XCP frames.
                    case ESupportedCCType.ds3342:

                        if (XCPFrame)

                        {

                            return StaticTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticTXFrameOverhead_ds2671_ERay;

                        }

                    // The only branch that reaches the ds4340 set. It yields 0 µs for XCP and
                    // non-XCP frames alike.
                    case ESupportedCCType.ds4340:

                        if (XCPFrame)

                        {

                            return StaticTX_XCP_FrameOverhead_ds2671_ds4340;

                        }

                        else

                        {

                            return StaticTXFrameOverhead_ds2671_ds4340;

                        }

                    case ESupportedCCType.ERay:

                        if (XCPFrame)

                        {

                            return StaticTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticTXFrameOverhead_ds2671_ERay;

                        }

                    default:

                        if (XCPFrame)

                        {

                            return StaticTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticTXFrameOverhead_ds2671_ERay;

                        }

                }

            }

            // Fallback for any other board. It yields 1.4151 µs whether or not the frame is XCP.
            if (XCPFrame)

            {

                return StaticTX_XCP_FrameOverhead_ds2671_ERay;

            }

            else

            {

                return StaticTXFrameOverhead_ds2671_ERay;

            }

        }



        /// <summary>

        /// Gets the static time of one 16 bit static RX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <param name="XCPFrame">is xcp frame or not</param>

        /// <returns>The static time of one 16 bit static RX block</returns>

        public static double StaticRXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame)

        {

            // Same selection order as the static TX overhead. In the ERay set both the XCP and the
            // non-XCP value are 0.5206 µs, and in the ds4340 set both are 0.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                switch (CCType)

                {

                    // ds3342 reuses the ERay values.
                    case ESupportedCCType.ds3342:

                        if (XCPFrame)

                        {

                            return StaticRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticRXFrameOverhead_ds2671_ERay;

                        }

                    // The only path that returns the ds4340 values, currently 0 µs for both frame
                    // kinds.
                    case ESupportedCCType.ds4340:

                        if (XCPFrame)

                        {

                            return StaticRX_XCP_FrameOverhead_ds2671_ds4340;

                        }

                        else

                        {

                            return StaticRXFrameOverhead_ds2671_ds4340;

                        }

                    case ESupportedCCType.ERay:

                        if (XCPFrame)

                        {

                            return StaticRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticRXFrameOverhead_ds2671_ERay;

                        }

                    default:

                        if (XCPFrame)

                        {

                            return StaticRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return StaticRXFrameOverhead_ds2671_ERay;

                        }

                }

            }

            // Fallback for any other board: 0.5206 µs for both frame kinds.
            if (XCPFrame)

            {

                return StaticRX_XCP_FrameOverhead_ds2671_ERay;

            }

            else

            {

                return StaticRXFrameOverhead_ds2671_ERay;

            }

        }



        /// <summary>

        /// Gets the dynamic time of one 16 bit dynamic TX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <param name="XCPFrame">is xcp frame or not</param>

        /// <returns>The dynamic time of one 16 bit dynamic TX block</returns>

        public static double DynamicTXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame)

        {

            // Selection matches the static TX overhead. The ERay values are the same 1.4151 µs as
            // for static frames, but they are separate fields, so changing one does not change the
            // other.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                switch (CCType)

                {

                    // ds3342 reuses the ERay values.
                    case ESupportedCCType.ds3342:

                        if (XCPFrame)

                        {

                            return DynamicTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicTXFrameOverhead_ds2671_ERay;

                        }

                    // The only path to the ds4340 values, currently 0 µs.
                    case ESupportedCCType.ds4340:

                        if (XCPFrame)

                        {

                            return DynamicTX_XCP_FrameOverhead_ds2671_ds4340;

                        }

                        else

                        {

                            return DynamicTXFrameOverhead_ds2671_ds4340;

                        }

                    case ESupportedCCType.ERay:

                        if (XCPFrame)

                        {

                            return DynamicTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicTXFrameOverhead_ds2671_ERay;

                        }

                    default:

                        if (XCPFrame)

                        {

                            return DynamicTX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicTXFrameOverhead_ds2671_ERay;

                        }
                }

            }

            // Fallback for any other board: 1.4151 µs for both frame kinds.
            if (XCPFrame)

            {

                return DynamicTX_XCP_FrameOverhead_ds2671_ERay;

            }

            else

            {

                return DynamicTXFrameOverhead_ds2671_ERay;

            }

        }



        /// <summary>

        /// Gets the dynamic time of one 16 bit dynamic RX block

        /// </summary>

        /// <param name="IOBoardType">ds2671 or ds2671_ds4340</param>

        /// <param name="CCType">ERay or ds4340 or ds3342</param>

        /// <param name="XCPFrame">is xcp frame or not</param>

        /// <returns>The dynamic time of one 16 bit dynamic RX block</returns>

        public static double DynamicRXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame, bool ConsiderPayload)

        {

            // XCPFrame is tested before ConsiderPayload, so an XCP frame always gets the XCP value
            // and ConsiderPayload is never looked at for it. ConsiderPayload only chooses between
            // the fixed and the variable-length value for non-XCP frames. With the current values
            // it changes nothing: the ERay set holds 0.5206 for all three, and the ds4340 set
            // holds 0 for all three.
            if (IOBoardType == ESupportedIOBoardType.ds2671_ds4340)

            {

                // ds3342 and unlisted controllers take the ERay values. Only ds4340 uses its own
                // set.
                switch (CCType)

                {

                    case ESupportedCCType.ds3342:

                        if (XCPFrame)

                        {

                            return DynamicRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else if (!ConsiderPayload)

                        {

                            return DynamicRXFrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicRXFrameWithVariableLengthOverhead_ds2671_ERay;

                        }

                    // ds4340 branch. All three of its values are 0, so every flag combination
                    // yields 0 µs here.
                    case ESupportedCCType.ds4340:

                        if (XCPFrame)

                        {

                            return DynamicRX_XCP_FrameOverhead_ds2671_ds4340;

                        }

                        else if (!ConsiderPayload)

                        {

                            return DynamicRXFrameOverhead_ds2671_ds4340;

                        }

                        else

                        {

                            return DynamicRXFrameWithVariableLengthOverhead_ds2671_ds4340;

                        }

                    case ESupportedCCType.ERay:

                        if (XCPFrame)

                        {

                            return DynamicRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else if (!ConsiderPayload)

                        {

                            return DynamicRXFrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicRXFrameWithVariableLengthOverhead_ds2671_ERay;

                        }

                    default:

                        if (XCPFrame)

                        {

                            return DynamicRX_XCP_FrameOverhead_ds2671_ERay;

                        }

                        else if (!ConsiderPayload)

                        {

                            return DynamicRXFrameOverhead_ds2671_ERay;

                        }

                        else

                        {

                            return DynamicRXFrameWithVariableLengthOverhead_ds2671_ERay;

                        }

                }

            }

            // Fallback for any other board. It follows the same XCP-before-ConsiderPayload order,
            // and all three values are 0.5206 µs.
            if (XCPFrame)

            {

                return DynamicRX_XCP_FrameOverhead_ds2671_ERay;

            }

            else if (!ConsiderPayload)

            {

                return DynamicRXFrameOverhead_ds2671_ERay;

            }

            else

            {

                return DynamicRXFrameWithVariableLengthOverhead_ds2671_ERay;

            }

        }





        #region DS2671 ds 4340



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of TX-Messages.

        /// </summary>

        private static double BlockTX16bitAccessTimeFactor_ds2671_ds4340 = 0.0;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of TX-Messages.

        /// </summary>

        private static double BlockTX16bitAccessTimeOffset_ds2671_ds4340 = 0.0;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of RX-Messages.

        /// </summary>

        private static double BlockRX16bitAccessTimeFactor_ds2671_ds4340 = 0.0;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of RX-Messages.

        /// </summary>

        private static double BlockRX16bitAccessTimeOffset_ds2671_ds4340 = 0.0;



        /// <summary>

        /// The time requested to send every static frame. (in us)

        /// </summary>

        private static double StaticTXFrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to receive every static frame. (in us)

        /// </summary>

        private static double StaticRXFrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to send every dynamic frame. (in us)

        /// </summary>

        private static double DynamicTXFrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to receive every dynamic frame. (in us)

        /// </summary>

        private static double DynamicRXFrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>
        /// The time requested to receive every dynamic frame. (in us)

        /// </summary>

        private static double DynamicRXFrameWithVariableLengthOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to send every XCP static frame. (in us)

        /// </summary>

        private static double StaticTX_XCP_FrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to receive every XCP static frame. (in us)

        /// </summary>

        private static double StaticRX_XCP_FrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to send every XCP dynamic frame. (in us)

        /// </summary>

        private static double DynamicTX_XCP_FrameOverhead_ds2671_ds4340 = 0d;



        /// <summary>

        /// The time requested to receive every XCP dynamic frame. (in us)

        /// </summary>

        private static double DynamicRX_XCP_FrameOverhead_ds2671_ds4340 = 0d;

        #endregion









        #region DS2671 ERay



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of TX-Messages.

        /// </summary>

        private static double BlockTX16bitAccessTimeFactor_ds2671_ERay = 0.026;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of TX-Messages.

        /// </summary>

        private static double BlockTX16bitAccessTimeOffset_ds2671_ERay = 0.0;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of RX-Messages.

        /// </summary>

        private static double BlockRX16bitAccessTimeFactor_ds2671_ERay = 0.026;



        /// <summary>

        /// Time required to buffer each 16 bit Timer block of RX-Messages.

        /// </summary>

        private static double BlockRX16bitAccessTimeOffset_ds2671_ERay = 0.0;



        /// <summary>

        /// The time requested to send every static frame. (in us)

        /// </summary>

        private static double StaticTXFrameOverhead_ds2671_ERay = 1.4151;



        /// <summary>

        /// The time requested to receive every static frame. (in us)

        /// </summary>

        private static double StaticRXFrameOverhead_ds2671_ERay = 0.5206;



        /// <summary>

        /// The time requested to send every dynamic frame. (in us)

        /// </summary>

        private static double DynamicTXFrameOverhead_ds2671_ERay = 1.4151;



        /// <summary>

        /// The time requested to receive every dynamic frame. (in us)

        /// </summary>

        private static double DynamicRXFrameOverhead_ds2671_ERay = 0.5206;



        /// <summary>
        /// The time requested to receive every dynamic frame. (in us)

        /// </summary>

        private static double DynamicRXFrameWithVariableLengthOverhead_ds2671_ERay = 0.5206;



        /// <summary>

        /// The time requested to send every XCP static frame. (in us)

        /// </summary>

        private static double StaticTX_XCP_FrameOverhead_ds2671_ERay = 1.4151;



        /// <summary>

        /// The time requested to receive every XCP static frame. (in us)

        /// </summary>

        private static double StaticRX_XCP_FrameOverhead_ds2671_ERay = 0.5206;



        /// <summary>

        /// The time requested to send every XCP dynamic frame. (in us)

        /// </summary>

        private static double DynamicTX_XCP_FrameOverhead_ds2671_ERay = 1.4151;



        /// <summary>

        /// The time requested to receive every XCP dynamic frame. (in us)

        /// </summary>

        private static double DynamicRX_XCP_FrameOverhead_ds2671_ERay = 0.5206;

        #endregion

    }

}
