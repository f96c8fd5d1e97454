/*
 * Picks hardware-specific timing coefficients for a timing model by mapping an IO board type and a
 * communication controller type, plus frame-kind flags, onto fixed numeric constants. Each public
 * method does the same kind of lookup: an outer switch on the board, an inner switch on the
 * controller, and then, where the method takes them, boolean flags for XCP frames, payload and the
 * multiple-busses slave case. Those choices pick one of the private fields at the end of the
 * class. The chosen value is returned as stored, with no arithmetic, and the methods keep nothing
 * between calls, so they can be called in any order. Unlisted boards fall back to the DS4501 with
 * MFR4200 tables. On DS4505, every controller reads the DS4340 tables.
 */
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
  /// <summary>
  /// DS1005 Timing Model class
  /// </summary>
  internal static class DS1005Timing
  {
    /// <summary>
    /// Initial GSTW WCET
    /// </summary>
    public static int InitialGSTWCET = 33;

    /// <summary>
    /// Initial COM WCET
    /// </summary>
    public static int InitialCOMWCET = 5;

    /// <summary>
    /// Free Space after Cycle Start factor
    /// </summary>
    public static double FreeSpaceAfterCycleStartFactor = 3;

    /// <summary>
    /// Cycle Start Service Time
    /// </summary>
    public static uint CycleStartInterruptsServiceTime = 12;

    /// <summary>
    /// Hardware Task factor
    /// </summary>
    public static double HardwareRelatedScaleProTask = 1.300117;

    /// <summary>
    /// Scheduling Task's Interrupt Service Time
    /// </summary>
    public static int InterruptsServiceTime = 5;

    /// <summary>
    /// Free Space Before Cycle End
    /// </summary>
    public static int FreeSpaceBeforeCycleEnd = 21;


    /// <summary>
    /// RX signal factor
    /// </summary>
    public static double RXSignalFactor = 0.237125;

    /// <summary>
    /// RX signal offset
    /// </summary>
    public static double RXSignalOffset = 0.0711375;

    /// <summary>
    /// TX signal factor
    /// </summary>
    public static double TXSignalFactor = 0.12075;

    /// <summary>
    /// TX signal offset
    /// </summary>
    public static double TXSignalOffset = 0.22525;


    /// <summary>
    /// Static TX Frame Pack Overhead
    /// </summary>
    public static double StaticTXFramePackOverhead = 2;

    /// <summary>
    /// Static RX Frame Unpack Overhead
    /// </summary>
    public static double StaticRXFrameUnpackOverhead = 1.56;

    /// <summary>
    /// Dynamic TX Frame Pack Overhead
    /// </summary>
    public static double DynamicTXFramePackOverhead = 1.175;

    /// <summary>
    /// Dynamic RX Frame Unpack Overhead
    /// </summary>
    public static double DynamicRXFrameUnpackOverhead = 1.175;

    #region io board specific methods

    /// <summary>
    /// Calculates the block TX 16bit access time factor on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <returns>Block TX 16bit access time factor.</returns>
    public static double BlockTX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType )
    {
      // The starting zero is never returned: every branch at both switch levels, each default
      // included, assigns res before its break, so the result always comes from one of the private
      // table fields.
      double res = 0;
      // Dispatch has two levels, board first and controller second, because the private tables are
      // keyed by that pair; DS4501 and DS4505 each have their own inner switch with their own
      // fallback.
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            // The default label shares this section with MFR4200, so a controller type not listed
            // below on a DS4501 board reads the MFR4200 factor 0.914123283; moving the default
            // label would change which table unlisted controllers get.
            default:
            case ESupportedCCType.MFR4200:
              res = BlockTX16bitAccessTimeFactor_ds4501_MFR4200;
              break;

            // Example trace: DS4501 with FPGAv11 returns 0.876666667, the same number the ERay
            // case below returns, because both controllers' tables store that factor in separate
            // fields.
            case ESupportedCCType.FPGAv11:
              res = BlockTX16bitAccessTimeFactor_ds4501_FPGAv11;
              break;

            // DS4501 with DS4340 returns 0.828, the smallest of the DS4501 TX factors stored in
            // this class.
            case ESupportedCCType.DS4340:
              res = BlockTX16bitAccessTimeFactor_ds4501_ds4340;
              break;
            case ESupportedCCType.ERay:
              res = BlockTX16bitAccessTimeFactor_ds4501_ERay;
              break;
          }
          break;

        // DS4505 has only one table, named for the DS4340 controller; the FPGAv11 case, the DS4340
        // case and the default all read it, so every controller on this board returns 0.1976.
        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            case ESupportedCCType.FPGAv11:
              res = BlockTX16bitAccessTimeFactor_ds4505_ds4340;
              break;

            case ESupportedCCType.DS4340:
              res = BlockTX16bitAccessTimeFactor_ds4505_ds4340;
              break;
          }
          break;

        // A board that is neither DS4501 nor DS4505 is treated as DS4501 with MFR4200 whatever
        // CCType is, so an unlisted board paired with DS4340 still returns 0.914123283 rather than
        // a DS4340 value.
        default:
          res = BlockTX16bitAccessTimeFactor_ds4501_MFR4200;
          break;
      }

      // The factor is returned unchanged; the matching offset comes from
      // BlockTX16bitAccessTimeOffset, whose dispatch mirrors this one case for case, so both
      // values for a given input pair come from the same hardware table.
      return res;
    }

    /// <summary>
    /// Calculates the block TX 16bit access time offset on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <returns>Block TX 16bit access time offset.</returns>
    public static double BlockTX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType )
    {
      // Dispatch matches BlockTX16bitAccessTimeFactor exactly; adding a board or controller here
      // needs the same change in the other three block-access methods, or factor and offset for
      // one hardware pair would come from different tables.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            // MFR4200 and any unlisted controller on DS4501 share the offset 0.103027467.
            default:
            case ESupportedCCType.MFR4200:
              res = BlockTX16bitAccessTimeOffset_ds4501_MFR4200;
              break;

            case ESupportedCCType.FPGAv11:
              res = BlockTX16bitAccessTimeOffset_ds4501_FPGAv11;
              break;

            case ESupportedCCType.DS4340:
              res = BlockTX16bitAccessTimeOffset_ds4501_ds4340;
              break;
            // ERay returns 0.323333333 here, the same number as FPGAv11, while DS4340 above
            // returns 0.372.
            case ESupportedCCType.ERay:
              res = BlockTX16bitAccessTimeOffset_ds4501_ERay;
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            // On DS4505 every controller returns 0.0832, including FPGAv11, which has no
            // DS4505-specific field.
            default:
            case ESupportedCCType.FPGAv11:
              res = BlockTX16bitAccessTimeOffset_ds4505_ds4340;
              break;

            case ESupportedCCType.DS4340:
              res = BlockTX16bitAccessTimeOffset_ds4505_ds4340;
              break;
          }
          break;

        // Unlisted boards fall back to 0.103027467, the DS4501 MFR4200 offset.
        default:
          res = BlockTX16bitAccessTimeOffset_ds4501_MFR4200;
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the block RX 16bit access time factor on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <returns>Block RX 16bit access time factor.</returns>
    public static double BlockRX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType )
    {
      // Uses the same board and controller dispatch as the TX block methods but reads the RX
      // factor fields; for example DS4501 with ERay gives 0.718 and DS4505 with any controller
      // gives 0.2929.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            // MFR4200 and any unlisted DS4501 controller give 0.730414818.
            default:
            case ESupportedCCType.MFR4200:
              res = BlockRX16bitAccessTimeFactor_ds4501_MFR4200;
              break;

            case ESupportedCCType.FPGAv11:
              res = BlockRX16bitAccessTimeFactor_ds4501_FPGAv11;
              break;

            case ESupportedCCType.DS4340:
              res = BlockRX16bitAccessTimeFactor_ds4501_ds4340;
              break;
            case ESupportedCCType.ERay:
              res = BlockRX16bitAccessTimeFactor_ds4501_ERay;
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            case ESupportedCCType.FPGAv11:
              res = BlockRX16bitAccessTimeFactor_ds4505_ds4340;
              break;

            case ESupportedCCType.DS4340:
              res = BlockRX16bitAccessTimeFactor_ds4505_ds4340;
              break;
          }
          break;

        // An unlisted board gives 0.730414818, the DS4501 MFR4200 RX factor.
        default:
          res = BlockRX16bitAccessTimeFactor_ds4501_MFR4200;
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the block RX 16bit access time offset on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <returns>Block RX 16bit access time offset.</returns>
    public static double BlockRX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType)
    {
      // Reads the RX offset fields with the same dispatch; DS4501 with DS4340 gives 0.323333333,
      // the same number as the FPGAv11 and ERay TX offsets but held in a different field, so
      // changing one leaves the others as they are.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            default:
            case ESupportedCCType.MFR4200:
              res = BlockRX16bitAccessTimeOffset_ds4501_MFR4200;
              break;

            case ESupportedCCType.FPGAv11:
              res = BlockRX16bitAccessTimeOffset_ds4501_FPGAv11;
              break;

            case ESupportedCCType.DS4340:
              res = BlockRX16bitAccessTimeOffset_ds4501_ds4340;
              break;

            case ESupportedCCType.ERay:
              res = BlockRX16bitAccessTimeOffset_ds4501_ERay;
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            // DS4505 returns 0.1212 for every controller.
            default:
            case ESupportedCCType.FPGAv11:
              res = BlockRX16bitAccessTimeOffset_ds4505_ds4340;
              break;

            case ESupportedCCType.DS4340:
              res = BlockRX16bitAccessTimeOffset_ds4505_ds4340;
              break;
          }
          break;

        // An unlisted board gives 0.169872132, the DS4501 MFR4200 RX offset.
        default:
          res = BlockRX16bitAccessTimeOffset_ds4501_MFR4200;
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the static TX frame overhead on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <param name="XCPFrame">Distinction between XCP and non-XCP frame.</param>
    /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave">Distinction between former and new generation.</param>
    /// <returns>Static TX frame overhead.</returns>
    public static double StaticTXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
    {
      // Two flags follow the hardware pair: XCPFrame picks an XCP field, and
      // IsPreparedForMultipleBussesOnCNAndIsSlave picks a SlaveMultipleBusses field, but only on
      // the paths that test it. In every table the XCP and non-XCP static TX values are equal, so
      // today XCPFrame does not change this result even though it selects a different field.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            default:
            case ESupportedCCType.MFR4200:
              // The MFR4200 path tests only XCPFrame and never looks at the slave flag, so every
              // flag combination gives 6.102697539.
              if (!XCPFrame)
              {
                res = StaticTXFrameOverhead_ds4501_MFR4200;
              }
              else
              {
                res = StaticTX_XCP_FrameOverhead_ds4501_MFR4200;
              }
              break;

            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                // FPGAv11 on DS4501 is one of three paths that test the slave flag. Worked
                // example: XCPFrame false and flag false gives 6.15; flag true gives 8.15, which
                // is 2 higher.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticTXFrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = StaticTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;                  
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticTX_XCP_FrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = StaticTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;                  
                }
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  // DS4340 on DS4501 gives 6.15 with the flag false and 8.05 with it true, 1.9
                  // higher; the XCP branch below returns the same pair.
                  res = StaticTXFrameOverhead_ds4501_ds4340;                  
                }
                else
                {
                  res = StaticTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;                  
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticTX_XCP_FrameOverhead_ds4501_ds4340;
                }
                else
                {
                  res = StaticTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                }
              }
              break;
            // The ERay path, like MFR4200, ignores the slave flag and returns 6.1 for both frame
            // kinds.
            case ESupportedCCType.ERay:
              if (!XCPFrame)
              {
                res = StaticTXFrameOverhead_ds4501_ERay;
              }
              else
              {
                res = StaticTX_XCP_FrameOverhead_ds4501_ERay;
              }
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            // This section also serves the default and tests only XCPFrame, so a DS4505 board with
            // FPGAv11 or any unlisted controller returns the non-slave 1.8552 even when the slave
            // flag is true.
            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                res = StaticTXFrameOverhead_ds4505_ds4340;
              }
              else
              {
                res = StaticTX_XCP_FrameOverhead_ds4505_ds4340;
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                // Only DS4340 on DS4505 reaches the DS4505 slave table: flag false gives 1.8552,
                // flag true gives 2.292, which is 0.4368 higher.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticTXFrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = StaticTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;                  
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticTX_XCP_FrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = StaticTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;                  
                }
              }
              break;
          }
          break;

        // The unlisted-board fallback reads the MFR4200 fields and ignores the slave flag, giving
        // 6.102697539.
        default:
          if (!XCPFrame)
          {
            res = StaticTXFrameOverhead_ds4501_MFR4200;
          }
          else
          {
            res = StaticTX_XCP_FrameOverhead_ds4501_MFR4200;
          }
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the static RX frame overhead on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <param name="XCPFrame">Distinction between XCP and non-XCP frame.</param>
    /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave">Distinction between former and new generation.</param>
    /// <returns>Static RX frame overhead.</returns>
    public static double StaticRXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
    {
      // Mirrors StaticTXFrameOverhead branch for branch but reads the static RX fields; here too
      // each XCP value equals its non-XCP value, so only the hardware pair, and on three paths the
      // slave flag, affect the result.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            default:
            case ESupportedCCType.MFR4200:
              // MFR4200 and unlisted DS4501 controllers give 5.124182089 whatever the flags.
              if (!XCPFrame)
              {
                res = StaticRXFrameOverhead_ds4501_MFR4200;
              }
              else
              {
                res = StaticRX_XCP_FrameOverhead_ds4501_MFR4200;
              }
              break;

            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                // FPGAv11 on DS4501 gives 7.15 without the slave flag and 9.15 with it.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRXFrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = StaticRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;                  
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRX_XCP_FrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = StaticRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;                  
                }
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                // DS4340 on DS4501 gives 7.1, or 9 with the slave flag; the gap of 1.9 matches the
                // static TX gap for this controller.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRXFrameOverhead_ds4501_ds4340;                  
                }
                else
                {
                  res = StaticRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;                  
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRX_XCP_FrameOverhead_ds4501_ds4340;                  
                }
                else
                {
                  res = StaticRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;                  
                }
              }
              break;

            case ESupportedCCType.ERay:
              // ERay gives 10.15 for both frame kinds and ignores the slave flag; this value is
              // higher than the ERay fixed-length dynamic RX value of 9.15.
              if (!XCPFrame)
              {
                res = StaticRXFrameOverhead_ds4501_ERay;
              }
              else
              {
                res = StaticRX_XCP_FrameOverhead_ds4501_ERay;
              }
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            case ESupportedCCType.FPGAv11:
              // DS4505 with FPGAv11 or an unlisted controller gives 2.28096 and ignores the slave
              // flag.
              if (!XCPFrame)
              {
                res = StaticRXFrameOverhead_ds4505_ds4340;
              }
              else
              {
                res = StaticRX_XCP_FrameOverhead_ds4505_ds4340;
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                // DS4505 with DS4340 gives 2.28096, or 2.76144 with the slave flag, a difference
                // of 0.48048.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRXFrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = StaticRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = StaticRX_XCP_FrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = StaticRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                }
              }
              break;
          }
          break;

        default:
          // An unlisted board gives 5.124182089 for either frame kind.
          if (!XCPFrame)
          {
            res = StaticRXFrameOverhead_ds4501_MFR4200;
          }
          else
          {
            res = StaticRX_XCP_FrameOverhead_ds4501_MFR4200;
          }
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the dynamic TX frame overhead on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <param name="XCPFrame">Distinction between XCP and non-XCP frame.</param>
    /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave">Distinction between former and new generation.</param>
    /// <returns>Dynamic TX frame overhead.</returns>
    public static double DynamicTXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
    {
      // Has the same branch structure as StaticTXFrameOverhead, but here XCPFrame matters: every
      // table stores a larger XCP value. For example, DS4501 with MFR4200 gives 9.729574128 for a
      // normal frame and 11.68712572 for an XCP frame.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            default:
            case ESupportedCCType.MFR4200:
              if (!XCPFrame)
              {
                res = DynamicTXFrameOverhead_ds4501_MFR4200;
              }
              else
              {
                res = DynamicTX_XCP_FrameOverhead_ds4501_MFR4200;
              }
              break;

            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  // FPGAv11 non-XCP frames give 7.865, or 10.065 with the slave flag, which is 2.2
                  // higher.
                  res = DynamicTXFrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = DynamicTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  // FPGAv11 XCP frames give 14.4, or 17.4 with the slave flag.
                  res = DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11;
                }
                else
                {
                  res = DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                }
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  // DS4340 on DS4501 gives 7.81 or 9.9 for normal frames and 14.5 or 17.35 for XCP
                  // frames, the second value of each pair applying when the slave flag is true.
                  res = DynamicTXFrameOverhead_ds4501_ds4340;
                }
                else
                {
                  res = DynamicTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = DynamicTX_XCP_FrameOverhead_ds4501_ds4340;
                }
                else
                {
                  res = DynamicTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                }
              }
              break;

            case ESupportedCCType.ERay:
              if (!XCPFrame)
              {
                // ERay ignores the slave flag and gives 7.81 for normal frames and 14.5 for XCP
                // frames, the same numbers as the non-slave DS4340 entries but read from separate
                // fields.
                res = DynamicTXFrameOverhead_ds4501_ERay;
              }
              else
              {
                res = DynamicTX_XCP_FrameOverhead_ds4501_ERay;
              }
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                // DS4505 with FPGAv11 or an unlisted controller gives 2.28096, or 4.5104 for XCP
                // frames; the slave flag is not tested.
                res = DynamicTXFrameOverhead_ds4505_ds4340;
              }
              else
              {
                res = DynamicTX_XCP_FrameOverhead_ds4505_ds4340;
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  // DS4505 with DS4340 gives 2.28096 or 2.76144 for normal frames and 4.5104 or
                  // 5.1656 for XCP frames, depending on the slave flag.
                  res = DynamicTXFrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = DynamicTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = DynamicTX_XCP_FrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = DynamicTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                }
              }
              break;
          }
          break;

        default:
          if (!XCPFrame)
          {
            // An unlisted board follows the MFR4200 values, 9.729574128 for normal frames and
            // 11.68712572 for XCP frames.
            res = DynamicTXFrameOverhead_ds4501_MFR4200;
          }
          else
          {
            res = DynamicTX_XCP_FrameOverhead_ds4501_MFR4200;
          }
          break;
      }

      return res;
    }

    /// <summary>
    /// Calculates the dynamic RX frame overhead on the base of the given hardware.
    /// </summary>
    /// <param name="IOBoardType">Supported IO board type.</param>
    /// <param name="CCType">Supported CC type.</param>
    /// <param name="XCPFrame">Distinction between XCP and non-XCP frame.</param>
    /// <param name="ConsiderPayload">Distinction on whether or not the frame length is considered for calculation.</param>
    /// <param name="IsPreparedForMultipleBussesOnCNAndIsSlave">Distinction between former and new generation.</param>
    /// <returns>Dynamic RX frame overhead.</returns>
    public static double DynamicRXFrameOverhead(ESupportedIOBoardType IOBoardType,
                                                           ESupportedCCType CCType, bool XCPFrame, bool ConsiderPayload, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
    {
      // ConsiderPayload is tested only for non-XCP frames, where it selects the WithVariableLength
      // field. XCP frames ignore ConsiderPayload, and in every table the XCP value equals the
      // variable-length value, so for the same hardware and slave setting, XCPFrame true gives the
      // same number as XCPFrame false with ConsiderPayload true.
      double res = 0;
      switch (IOBoardType)
      {
        case ESupportedIOBoardType.DS4501:
          switch (CCType)
          {
            default:
            case ESupportedCCType.MFR4200:
              if (!XCPFrame)
              {
                // MFR4200 gives 5.124182089 without payload, and 6.088932619 with payload or for
                // XCP frames; the slave flag is not tested.
                if (!ConsiderPayload)
                {
                  res = DynamicRXFrameOverhead_ds4501_MFR4200;
                }
                else
                {
                  res = DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200;
                }
              }
              else
              {
                res = DynamicRX_XCP_FrameOverhead_ds4501_MFR4200;
              }
              break;

            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                // FPGAv11 non-XCP is a four-way choice: without payload 7.15, or 9.15 with the
                // slave flag; with payload 8.15, or 10.15 with the slave flag.
                if (!ConsiderPayload)
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameOverhead_ds4501_FPGAv11;
                  }
                  else
                  {
                    res = DynamicRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;                    
                  }
                }
                else
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11;                    
                  }
                  else
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                  }
                }
              }
              else
              {
                // FPGAv11 XCP frames test only the slave flag and give 8.15 or 10.15.
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11;                    
                }
                else
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses;
                }
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                // DS4340 on DS4501 gives 7.1 or 9 without payload and 8.05 or 9.95 with payload;
                // XCP frames below give 8.05 or 9.95, the second value of each pair applying when
                // the slave flag is true.
                if (!ConsiderPayload)
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameOverhead_ds4501_ds4340;
                  }
                  else
                  {
                    res = DynamicRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                  }
                }
                else
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340;                    
                  }
                  else
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340_SlaveMultipleBusses;
                  }
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4501_ds4340;                  
                }
                else
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses;
                }
              }
              break;
            case ESupportedCCType.ERay:
              if (!XCPFrame)
              {
                // ERay gives 9.15 without payload and 10.15 with payload or for XCP frames; the
                // slave flag is not tested.
                if (!ConsiderPayload)
                {
                  res = DynamicRXFrameOverhead_ds4501_ERay;
                }
                else
                {
                  res = DynamicRXFrameWithVariableLengthOverhead_ds4501_ERay;
                }
              }
              else
              {
                res = DynamicRX_XCP_FrameOverhead_ds4501_ERay;
              }
              break;
          }
          break;

        case ESupportedIOBoardType.DS4505:
          switch (CCType)
          {
            default:
            case ESupportedCCType.FPGAv11:
              if (!XCPFrame)
              {
                // DS4505 with FPGAv11 or an unlisted controller gives 2.28096 without payload and
                // 2.5212 with payload or for XCP frames; the slave flag is never tested on this
                // path.
                if (!ConsiderPayload)
                {
                  res = DynamicRXFrameOverhead_ds4505_ds4340;
                }
                else
                {
                  res = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340;
                }
              }
              else
              {
                res = DynamicRX_XCP_FrameOverhead_ds4505_ds4340;
              }
              break;

            case ESupportedCCType.DS4340:
              if (!XCPFrame)
              {
                // Worked trace on DS4505 with DS4340: XCPFrame false, ConsiderPayload true and
                // slave flag true reach the variable-length slave field and return 3.00168; the
                // same inputs with the flag false return 2.5212.
                if (!ConsiderPayload)
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameOverhead_ds4505_ds4340;                    
                  }
                  else
                  {
                    res = DynamicRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses;                    
                  }
                }
                else
                {
                  if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340;                    
                  }
                  else
                  {
                    res = DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340_SlaveMultipleBusses;
                  }
                }
              }
              else
              {
                if (!IsPreparedForMultipleBussesOnCNAndIsSlave)
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4505_ds4340;                  
                }
                else
                {
                  res = DynamicRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses;
                }
              }
              break;
          }
          break;

        default:
          if (!XCPFrame)
          {
            // An unlisted board follows the MFR4200 branch exactly: 5.124182089 without payload,
            // and 6.088932619 with payload or for XCP frames.
            if (!ConsiderPayload)
            {
              res = DynamicRXFrameOverhead_ds4501_MFR4200;
            }
            else
            {
              res = DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200;
            }
          }
          else
          {
            res = DynamicRX_XCP_FrameOverhead_ds4501_MFR4200;
          }
          break;
      }

      return res;
    }

    #endregion

    #region IO Board Specific Trace Variables
    #region ds4501

    #region MFR4200 controller
    /// <summary>
    /// The DS4501 with MFR4200 table is also the fallback for unlisted boards and unlisted DS4501
    /// controllers in every lookup method. These private fields are static and read at call time,
    /// so assigning to one changes the next lookup that selects it.
    /// </summary>
    private static double BlockTX16bitAccessTimeFactor_ds4501_MFR4200 = 0.914123283;
    private static double BlockTX16bitAccessTimeOffset_ds4501_MFR4200 = 0.103027467;
    private static double BlockRX16bitAccessTimeFactor_ds4501_MFR4200 = 0.730414818;
    private static double BlockRX16bitAccessTimeOffset_ds4501_MFR4200 = 0.169872132;
    /// <summary>
    /// Static TX and XCP static TX hold the same number, 6.102697539, and static RX, dynamic RX and
    /// XCP static RX all hold 5.124182089; each is a separate field, so editing one does not update
    /// the others.
    /// </summary>
    private static double StaticTXFrameOverhead_ds4501_MFR4200 = 6.102697539;
    private static double StaticRXFrameOverhead_ds4501_MFR4200 = 5.124182089;
    private static double DynamicTXFrameOverhead_ds4501_MFR4200 = 9.729574128;
    private static double DynamicRXFrameOverhead_ds4501_MFR4200 = 5.124182089;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_MFR4200 = 6.088932619;
    private static double StaticTX_XCP_FrameOverhead_ds4501_MFR4200 = 6.102697539;
    private static double StaticRX_XCP_FrameOverhead_ds4501_MFR4200 = 5.124182089;
    private static double DynamicTX_XCP_FrameOverhead_ds4501_MFR4200 = 11.68712572;
    private static double DynamicRX_XCP_FrameOverhead_ds4501_MFR4200 = 6.088932619;
    #endregion
    
    #region DS4340 controller 
    /// <summary>
    /// The DS4501 with DS4340 table is read by the DS4340 branches when the slave flag is false,
    /// and by the block-access methods, which never test that flag.
    /// </summary>
    private static double BlockTX16bitAccessTimeFactor_ds4501_ds4340 = 0.828;
    private static double BlockTX16bitAccessTimeOffset_ds4501_ds4340 = 0.372;
    private static double BlockRX16bitAccessTimeFactor_ds4501_ds4340 = 0.676666667;
    private static double BlockRX16bitAccessTimeOffset_ds4501_ds4340 = 0.323333333;
    private static double StaticTXFrameOverhead_ds4501_ds4340 = 6.15;
    private static double StaticRXFrameOverhead_ds4501_ds4340 = 7.1;
    private static double DynamicTXFrameOverhead_ds4501_ds4340 = 7.81;
    private static double DynamicRXFrameOverhead_ds4501_ds4340 = 7.1;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340 = 8.05;
    private static double StaticTX_XCP_FrameOverhead_ds4501_ds4340 = 6.15;
    private static double StaticRX_XCP_FrameOverhead_ds4501_ds4340 = 7.1;
    private static double DynamicTX_XCP_FrameOverhead_ds4501_ds4340 = 14.5;
    private static double DynamicRX_XCP_FrameOverhead_ds4501_ds4340 = 8.05;
    #endregion

    #region DS4340 controller with MultipleBussesOnCN and is Slave
    /// <summary>
    /// The slave variants for DS4340 on DS4501 have no block-access entries, because only the
    /// frame-overhead methods test the slave flag; each frame overhead here is 1.9 or more above
    /// the non-slave value.
    /// </summary>
    private static double StaticTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 8.05;
    private static double StaticRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 9;
    private static double DynamicTXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 9.9;
    private static double DynamicRXFrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 9;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_ds4340_SlaveMultipleBusses = 9.95;
    private static double StaticTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 8.05;
    private static double StaticRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 9;
    /// <summary>
    /// XCP dynamic TX is 17.35, which is 2.85 above the non-slave 14.5, a larger step than the 1.9
    /// gap of the static values.
    /// </summary>
    private static double DynamicTX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 17.35;
    private static double DynamicRX_XCP_FrameOverhead_ds4501_ds4340_SlaveMultipleBusses = 9.95;
    #endregion
    #endregion

    #region ds4505
    #region DS4340 controller
    /// <summary>
    /// This is the only DS4505 table, and every DS4505 path without the slave flag reads it,
    /// whatever the controller. Each value is below the DS4501 DS4340 value of the same kind; for
    /// example the block TX factor is 0.1976 against 0.828.
    /// </summary>
    private static double BlockTX16bitAccessTimeFactor_ds4505_ds4340 = 0.1976;
    private static double BlockTX16bitAccessTimeOffset_ds4505_ds4340 = 0.0832;
    private static double BlockRX16bitAccessTimeFactor_ds4505_ds4340 = 0.2929;
    private static double BlockRX16bitAccessTimeOffset_ds4505_ds4340 = 0.1212;
    private static double StaticTXFrameOverhead_ds4505_ds4340 = 1.8552;
    private static double StaticRXFrameOverhead_ds4505_ds4340 = 2.28096;
    /// <summary>
    /// Dynamic TX, static RX and dynamic RX all store 2.28096, each in its own field.
    /// </summary>
    private static double DynamicTXFrameOverhead_ds4505_ds4340 = 2.28096;
    private static double DynamicRXFrameOverhead_ds4505_ds4340 = 2.28096;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340 = 2.5212;
    private static double StaticTX_XCP_FrameOverhead_ds4505_ds4340 = 1.8552;
    private static double StaticRX_XCP_FrameOverhead_ds4505_ds4340 = 2.28096;
    private static double DynamicTX_XCP_FrameOverhead_ds4505_ds4340 = 4.5104;
    private static double DynamicRX_XCP_FrameOverhead_ds4505_ds4340 = 2.5212;
    #endregion

    #region DS4340 controller with MultipleBussesOnCN and is Slave
    /// <summary>
    /// The DS4505 slave variants are read only from the DS4340 case of the DS4505 branches, because
    /// the FPGAv11 and default section there never tests the slave flag.
    /// </summary>
    private static double StaticTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.292;
    private static double StaticRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.76144;
    private static double DynamicTXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.76144;
    private static double DynamicRXFrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.76144;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4505_ds4340_SlaveMultipleBusses = 3.00168;
    private static double StaticTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.292;
    private static double StaticRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 2.76144;
    /// <summary>
    /// XCP dynamic TX is 5.1656, which is 0.6552 above the non-slave 4.5104.
    /// </summary>
    private static double DynamicTX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 5.1656;
    private static double DynamicRX_XCP_FrameOverhead_ds4505_ds4340_SlaveMultipleBusses = 3.00168;
    #endregion
    #endregion
    #endregion

    #region MFR-AR3-FPGAv11
    /// <summary>
    /// The FPGAv11 fields are read only from the DS4501 FPGAv11 cases; DS4505 with FPGAv11 reads
    /// the DS4505 DS4340 fields instead. Where they are declared has no effect on which lookups use
    /// them.
    /// </summary>
    private static double BlockTX16bitAccessTimeFactor_ds4501_FPGAv11 = 0.876666667;
    private static double BlockTX16bitAccessTimeOffset_ds4501_FPGAv11 = 0.323333333;
    private static double BlockRX16bitAccessTimeFactor_ds4501_FPGAv11 = 0.718;
    private static double BlockRX16bitAccessTimeOffset_ds4501_FPGAv11 = 0.453;
    private static double StaticTXFrameOverhead_ds4501_FPGAv11 = 6.15;
    private static double StaticRXFrameOverhead_ds4501_FPGAv11 = 7.15;
    /// <summary>
    /// Dynamic TX is 7.865; the slave variant below is 10.065.
    /// </summary>
    private static double DynamicTXFrameOverhead_ds4501_FPGAv11 = 7.865;
    private static double DynamicRXFrameOverhead_ds4501_FPGAv11 = 7.15;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11 = 8.15;
    private static double StaticTX_XCP_FrameOverhead_ds4501_FPGAv11 = 6.15;
    private static double StaticRX_XCP_FrameOverhead_ds4501_FPGAv11 = 7.15;
    private static double DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11 = 14.4;
    private static double DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11 = 8.15;
    #endregion

    #region FPGA controller with MultipleBussesOnCN and is Slave
    /// <summary>
    /// In the stored numbers, each FPGAv11 slave value is its non-slave value plus 2 for static TX,
    /// static RX and all dynamic RX entries, plus 2.2 for dynamic TX, and plus 3 for XCP dynamic
    /// TX.
    /// </summary>
    private static double StaticTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 8.15;
    private static double StaticRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 9.15;
    private static double DynamicTXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 10.065;
    private static double DynamicRXFrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 9.15;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 10.15;
    private static double StaticTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 8.15;
    private static double StaticRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 9.15;
    private static double DynamicTX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 17.4;
    private static double DynamicRX_XCP_FrameOverhead_ds4501_FPGAv11_SlaveMultipleBusses = 10.15;
    #endregion

    #region MFR-AR3-ERay
    /// <summary>
    /// The ERay block-access coefficients are the same four numbers as FPGAv11's, while its frame
    /// overheads differ, for example static RX 10.15 against 7.15. There are no ERay slave fields
    /// because the ERay branches never test the slave flag.
    /// </summary>
    private static double BlockTX16bitAccessTimeFactor_ds4501_ERay = 0.876666667;
    private static double BlockTX16bitAccessTimeOffset_ds4501_ERay = 0.323333333;
    private static double BlockRX16bitAccessTimeFactor_ds4501_ERay = 0.718;
    private static double BlockRX16bitAccessTimeOffset_ds4501_ERay = 0.453;
    private static double StaticTXFrameOverhead_ds4501_ERay = 6.1;
    /// <summary>
    /// ERay is the only table whose static RX value, 10.15, differs from its fixed-length dynamic
    /// RX value, 9.15; every other table stores the same number for both.
    /// </summary>
    private static double StaticRXFrameOverhead_ds4501_ERay = 10.15;
    private static double DynamicTXFrameOverhead_ds4501_ERay = 7.81;
    private static double DynamicRXFrameOverhead_ds4501_ERay = 9.15;
    private static double DynamicRXFrameWithVariableLengthOverhead_ds4501_ERay = 10.15;
    /// <summary>
    /// 6.10 is the same double as the 6.1 non-XCP value above, so for ERay the XCP static TX result
    /// equals the normal one.
    /// </summary>
    private static double StaticTX_XCP_FrameOverhead_ds4501_ERay = 6.10;
    private static double StaticRX_XCP_FrameOverhead_ds4501_ERay = 10.15;
    private static double DynamicTX_XCP_FrameOverhead_ds4501_ERay = 14.5;
    /// <summary>
    /// XCP dynamic RX is 10.15, the same as the variable-length dynamic RX and the static RX values
    /// for ERay.
    /// </summary>
    private static double DynamicRX_XCP_FrameOverhead_ds4501_ERay = 10.15;
    #endregion
  }
}
