/*
 * Stores fixed timing constants for pairs of I/O board (DS1507, DS1512) and controller type
 * (MFR4300, DS4340, FPGAv11, ERay), and returns the matching one through lookup methods. Each
 * lookup is a nested switch with no side effects: first on the board, then on the controller, then
 * on flags such as XCPFrame, ConsiderPayload and IsPreparedForMultipleBussesOnCNAndIsSlave, ending
 * in one private constant. No input throws. An unmatched controller falls back to the board's
 * MFR4200-suffixed constants, and an unmatched board falls back to DS1507 with MFR4200. All values
 * sit in static fields that are not readonly, so they are shared by every caller, and an
 * assignment changes every later lookup.
 */
using System;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Static field initializers run before any static field is read, so the private tables
    /// declared below the methods already hold their values when a lookup reads them. Adding a
    /// board or controller means touching every lookup method, because each has its own copy of the
    /// nested switch.
    /// </summary>
    internal static class DS1401Timing
    {
		/// <summary>
		/// The public values from here down to the frame pack/unpack overheads are not read by any
		/// member of this class. They exist only for outside readers, and changing one has no
		/// effect on the lookups below.
		/// </summary>
		public static int FreeSpaceBeforeCycleEnd = 36;
		public static int InterruptsServiceTime = 10;
        // compensation time for the ConfigurationManager.EmulatedIOBoard.CheckAndTriggerDataCallback SWI
		public static UInt32 CycleStartInterruptsServiceTime = 16;
		/// <summary>
		/// This is declared int while CycleStartInterruptsServiceTime above is UInt32. In C#,
		/// adding an int to a UInt32 widens both to long, so a caller combining the two gets a
		/// long, not an int.
		/// </summary>
		public static int InitialGSTWCET = 62;

		/// <summary>
		/// This is a plain double with no board or controller variant. Every board and controller
		/// combination sees this same value.
		/// </summary>
		public static double HardwareRelatedScaleProTask = 0.832;

		public static double FreeSpaceAfterCycleStartFactor = 8.0;
		
		public static int InitialCOMWCET = 8;

		/// <summary>
		/// These are stored as factor/offset pairs per direction, RX and TX. No member of this
		/// class combines a factor with its offset, so the pairs are only meaningful together at
		/// the place that reads them.
		/// </summary>
		public static double RXSignalFactor = 0.0966;
		public static double RXSignalOffset = 0.05658;
		public static double TXSignalFactor = 0.0588;
		public static double TXSignalOffset = 0.09856;

		/// <summary>
		/// Unlike the per-frame overheads further down, these four pack/unpack overheads do not
		/// vary by board, controller type, XCP flag or slave flag.
		/// </summary>
		public static double StaticTXFramePackOverhead = 0.5;
		public static double StaticRXFrameUnpackOverhead = 0.66;
		public static double DynamicTXFramePackOverhead = 0.525;
		public static double DynamicRXFrameUnpackOverhead = 0.525;

		#region rx and tx blocks with 16bit memory access

		/// <summary>
		/// These private block-access constants are reachable only through the four
		/// Block...16bitAccessTime... methods below. The _MFR4200 fields are what both the MFR4300
		/// enum case and every default case return.
		/// </summary>
		private static double BlockTX16bitAccessTimeFactor_ds1507_MFR4200 = 0.607013333;
		private static double BlockTX16bitAccessTimeOffset_ds1507_MFR4200 = 0.3562976;
		private static double BlockRX16bitAccessTimeFactor_ds1507_MFR4200 = 0.845973333;
		private static double BlockRX16bitAccessTimeOffset_ds1507_MFR4200 = 0.892117333;

		private static double BlockTX16bitAccessTimeFactor_ds1512_MFR4200 = 0.381786667;
		private static double BlockTX16bitAccessTimeOffset_ds1512_MFR4200 = 0.3412184;
		private static double BlockRX16bitAccessTimeFactor_ds1512_MFR4200 = 0.678426667;
		private static double BlockRX16bitAccessTimeOffset_ds1512_MFR4200 = 0.434522667;

		/// <summary>
		/// Picks the TX block factor by board, then by controller. Both switch levels end in a
		/// default, so every input yields a value. Example: (DS1512, ERay) returns 0.381786667, the
		/// same number stored for DS1512 with MFR4200, so swapping those two controllers on a
		/// DS1512 does not change this result.
		/// </summary>
		public static double BlockTX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						// The MFR4300 enum case reads the MFR4200-suffixed field, the same one the
						// default below returns. An unlisted controller value therefore behaves
						// exactly like MFR4300.
						case ESupportedCCType.MFR4300: return BlockTX16bitAccessTimeFactor_ds1507_MFR4200; 
						case ESupportedCCType.DS4340: return BlockTX16bitAccessTimeFactor_ds1507_ds4340;
						case ESupportedCCType.FPGAv11: return BlockTX16bitAccessTimeFactor_ds1507_FPGAv11;
						case ESupportedCCType.ERay: return BlockTX16bitAccessTimeFactor_ds1507_ERay;
						default: return BlockTX16bitAccessTimeFactor_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockTX16bitAccessTimeFactor_ds1512_MFR4200; 
						case ESupportedCCType.DS4340: return BlockTX16bitAccessTimeFactor_ds1512_ds4340;
						case ESupportedCCType.FPGAv11: return BlockTX16bitAccessTimeFactor_ds1512_FPGAv11;
						case ESupportedCCType.ERay: return BlockTX16bitAccessTimeFactor_ds1512_ERay;
						default: return BlockTX16bitAccessTimeFactor_ds1512_MFR4200; 
					}
				// The board default never looks at CCType. For example, (unlisted board, ERay)
				// returns the DS1507 MFR4200 factor 0.607013333, not the DS1507 ERay factor
				// 0.596026667.
				default: return BlockTX16bitAccessTimeFactor_ds1507_MFR4200;
			}
		}

		/// <summary>
		/// This has the same dispatch shape and the same fallbacks as the TX factor lookup above,
		/// but returns the matching offset. Example: (DS1507, FPGAv11) returns 0.376265867.
		/// </summary>
		public static double BlockTX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockTX16bitAccessTimeOffset_ds1507_MFR4200; 
						case ESupportedCCType.DS4340: return BlockTX16bitAccessTimeOffset_ds1507_ds4340;
						case ESupportedCCType.FPGAv11: return BlockTX16bitAccessTimeOffset_ds1507_FPGAv11;
						case ESupportedCCType.ERay: return BlockTX16bitAccessTimeOffset_ds1507_ERay;  
						default: return BlockTX16bitAccessTimeOffset_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockTX16bitAccessTimeOffset_ds1512_MFR4200; 
						case ESupportedCCType.DS4340: return BlockTX16bitAccessTimeOffset_ds1512_ds4340;
						case ESupportedCCType.FPGAv11: return BlockTX16bitAccessTimeOffset_ds1512_FPGAv11;
						case ESupportedCCType.ERay: return BlockTX16bitAccessTimeOffset_ds1512_ERay;
						default: return BlockTX16bitAccessTimeOffset_ds1512_MFR4200; 
					}
				// An unlisted board again ignores CCType and gets the DS1507 MFR4200 offset
				// 0.3562976.
				default: return BlockTX16bitAccessTimeOffset_ds1507_MFR4200;		
			}
		}

		/// <summary>
		/// This mirrors the TX factor lookup for receive blocks. Example: (DS1512, DS4340) returns
		/// 0.17304. An unlisted controller on DS1512 gets 0.678426667, the DS1512 MFR4200 value.
		/// </summary>
		public static double BlockRX16bitAccessTimeFactor(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockRX16bitAccessTimeFactor_ds1507_MFR4200; 
						case ESupportedCCType.DS4340: return BlockRX16bitAccessTimeFactor_ds1507_ds4340;
						case ESupportedCCType.FPGAv11: return BlockRX16bitAccessTimeFactor_ds1507_FPGAv11;
						case ESupportedCCType.ERay: return BlockRX16bitAccessTimeFactor_ds1507_ERay;
						default: return BlockRX16bitAccessTimeFactor_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockRX16bitAccessTimeFactor_ds1512_MFR4200; 
						case ESupportedCCType.DS4340: return BlockRX16bitAccessTimeFactor_ds1512_ds4340;
						case ESupportedCCType.FPGAv11: return BlockRX16bitAccessTimeFactor_ds1512_FPGAv11;
						case ESupportedCCType.ERay: return BlockRX16bitAccessTimeFactor_ds1512_ERay; 
						default: return BlockRX16bitAccessTimeFactor_ds1512_MFR4200; 
					}
				default: return BlockRX16bitAccessTimeFactor_ds1507_MFR4200; 			
			}
		}

		/// <summary>
		/// This mirrors the other three block lookups and returns the receive offset. The four
		/// methods must be edited together, or a factor could come from one controller's table and
		/// its offset from another.
		/// </summary>
		public static double BlockRX16bitAccessTimeOffset(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockRX16bitAccessTimeOffset_ds1507_MFR4200; 
						case ESupportedCCType.DS4340: return BlockRX16bitAccessTimeOffset_ds1507_ds4340;
						case ESupportedCCType.FPGAv11: return BlockRX16bitAccessTimeOffset_ds1507_FPGAv11;
						case ESupportedCCType.ERay: return BlockRX16bitAccessTimeOffset_ds1507_ERay;
						default: return BlockRX16bitAccessTimeOffset_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300: return BlockRX16bitAccessTimeOffset_ds1512_MFR4200; 
						case ESupportedCCType.DS4340: return BlockRX16bitAccessTimeOffset_ds1512_ds4340;
						case ESupportedCCType.FPGAv11: return BlockRX16bitAccessTimeOffset_ds1512_FPGAv11;
						case ESupportedCCType.ERay: return BlockRX16bitAccessTimeOffset_ds1512_ERay; 
						default: return BlockRX16bitAccessTimeOffset_ds1512_MFR4200; 
					}
				default: return BlockRX16bitAccessTimeOffset_ds1507_MFR4200; 						
			}
		}

		#endregion 

		#region ds1507 and ds1512 to MFR4200

		/// <summary>
		/// There are nine values per board. In this table and in every other frame-overhead table
		/// in this class, the static XCP value equals the matching non-XCP one. Likewise, DynamicRX
		/// equals StaticRX, and the variable-length dynamic RX value equals the dynamic RX XCP
		/// value, e.g. 6.151214933 and 7.263614933 at ds1507. They are still separate fields, so
		/// editing one leaves its twin unchanged.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_MFR4200 = 6.934014933;
		private static double StaticRXFrameOverhead_ds1507_MFR4200 = 6.151214933;
		private static double DynamicTXFrameOverhead_ds1507_MFR4200 = 9.630560427;
		private static double DynamicRXFrameOverhead_ds1507_MFR4200 = 6.151214933;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_MFR4200 = 7.263614933; 
		private static double StaticTX_XCP_FrameOverhead_ds1507_MFR4200 = 6.934014933; 
		private static double StaticRX_XCP_FrameOverhead_ds1507_MFR4200 = 6.151214933;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_MFR4200 = 10.712; 
		private static double DynamicRX_XCP_FrameOverhead_ds1507_MFR4200 = 7.263614933; 

		private static double StaticTXFrameOverhead_ds1512_MFR4200 = 4.978141067;
		/// <summary>
		/// This sum is computed once at initialization: 2.3 + 2.1 + 0.042541067 = 4.442541067. That
		/// is the same number written out as a literal for DynamicRX and StaticRX_XCP at ds1512.
		/// </summary>
		private static double StaticRXFrameOverhead_ds1512_MFR4200 = 2.3 + 2.1 + 0.042541067;
		private static double DynamicTXFrameOverhead_ds1512_MFR4200 = 6.735851173;
		private static double DynamicRXFrameOverhead_ds1512_MFR4200 = 4.442541067;
		/// <summary>
		/// 4.442541067 + 0.8652 = 5.307741067, which equals
		/// DynamicRX_XCP_FrameOverhead_ds1512_MFR4200 below. The base term is a literal, not a
		/// reference to the DynamicRX field, so an edit to that field does not carry over here.
		/// </summary>
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_MFR4200 = 4.442541067 + 0.865200000;
		private static double StaticTX_XCP_FrameOverhead_ds1512_MFR4200 = 4.978141067; 
		private static double StaticRX_XCP_FrameOverhead_ds1512_MFR4200 = 4.442541067;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_MFR4200 = 7.7456;  
		private static double DynamicRX_XCP_FrameOverhead_ds1512_MFR4200 = 5.307741067; 
		#endregion

		#region ds1507 and ds1512 to ds4340

		#region rx and tx blocks with 16bit memory access

		/// <summary>
		/// These DS4340 block-access constants have no slave-multiple-busses variant. The block
		/// lookups take no slave flag, so these values apply in both slave and non-slave setups.
		/// </summary>
		private static double BlockTX16bitAccessTimeFactor_ds1507_ds4340 = 0.458693333;
		private static double BlockTX16bitAccessTimeOffset_ds1507_ds4340 = 0.3190528;
		private static double BlockRX16bitAccessTimeFactor_ds1507_ds4340 = 0.623885714;
		private static double BlockRX16bitAccessTimeOffset_ds1507_ds4340 = 0.292284571;

		private static double BlockTX16bitAccessTimeFactor_ds1512_ds4340 = 0.142826667;
		private static double BlockTX16bitAccessTimeOffset_ds1512_ds4340 = 0.211053867;
		private static double BlockRX16bitAccessTimeFactor_ds1512_ds4340 = 0.17304;
		private static double BlockRX16bitAccessTimeOffset_ds1512_ds4340 = 0.2472;
		
		#endregion 

		#region not FPGA_Slave_MultipleBusses

		/// <summary>
		/// The frame-overhead lookups choose this table for DS4340 when
		/// IsPreparedForMultipleBussesOnCNAndIsSlave is false. Within it, the variable-length
		/// dynamic RX value exceeds the plain one by 6.708937371 - 5.884937371 = 0.824.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_ds4340 = 5.060937371;
		private static double StaticRXFrameOverhead_ds1507_ds4340 = 5.884937371;
		private static double DynamicTXFrameOverhead_ds1507_ds4340 = 5.80096;
		private static double DynamicRXFrameOverhead_ds1507_ds4340 = 5.884937371;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_ds4340 = 6.708937371; 
		private static double StaticTX_XCP_FrameOverhead_ds1507_ds4340 = 5.060937371; 
		private static double StaticRX_XCP_FrameOverhead_ds1507_ds4340 = 5.884937371;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_ds4340 = 10.2176; 
		private static double DynamicRX_XCP_FrameOverhead_ds1507_ds4340 = 6.708937371;

		/// <summary>
		/// At ds1512 the same variable-length step is 2.898253867 - 2.578253867 = 0.32.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1512_ds4340 = 2.258253867;
		private static double StaticRXFrameOverhead_ds1512_ds4340 = 2.578253867;
		private static double DynamicTXFrameOverhead_ds1512_ds4340 = 2.332;
		private static double DynamicRXFrameOverhead_ds1512_ds4340 = 2.578253867;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_ds4340 = 2.898253867;
		private static double StaticTX_XCP_FrameOverhead_ds1512_ds4340 = 2.258253867; 
		private static double StaticRX_XCP_FrameOverhead_ds1512_ds4340 = 2.578253867;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_ds4340 = 4.16;
		private static double DynamicRX_XCP_FrameOverhead_ds1512_ds4340 = 2.898253867; 

		#endregion


		#region FPGA_Slave_MultipleBusses

		/// <summary>
		/// This table is chosen only when IsPreparedForMultipleBussesOnCNAndIsSlave is true. Its
		/// static values sit above the non-slave ones, e.g. static TX 5.060937371 + 1.648 =
		/// 6.708937371, but the dynamic TX values do not follow that same step.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 6.708937371;
		private static double StaticRXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 7.532937371;
		private static double DynamicTXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 7.61376;
		private static double DynamicRXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 7.532937371;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_ds4340_SlaveMultipleBusses = 8.356937371; 
		private static double StaticTX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 6.708937371; 
		private static double StaticRX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 7.532937371;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 12.6896; 
		private static double DynamicRX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses = 8.356937371;

		/// <summary>
		/// At ds1512 the static values step by 0.64 from the non-slave table, e.g. 2.258253867 +
		/// 0.64 = 2.898253867 and 2.578253867 + 0.64 = 3.218253867.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 2.898253867;
		private static double StaticRXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.218253867;
		private static double DynamicTXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.036;
		private static double DynamicRXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.218253867;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.538253867;
		private static double StaticTX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 2.898253867; 
		private static double StaticRX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.218253867;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 5.12; 
		private static double DynamicRX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses = 3.538253867;


		#endregion

		#endregion

		#region ds1507 to FPGAv11 or ds1512 to FPGAv11

		#region rx and tx blocks with 16bit memory access

		/// <summary>
		/// These FPGAv11 block-access constants are used for both slave and non-slave setups, since
		/// the block lookups take no slave flag.
		/// </summary>
		private static double BlockTX16bitAccessTimeFactor_ds1507_FPGAv11 = 0.582293333;
		private static double BlockTX16bitAccessTimeOffset_ds1507_FPGAv11 = 0.376265867;
		private static double BlockRX16bitAccessTimeFactor_ds1507_FPGAv11 = 0.843226667;
		private static double BlockRX16bitAccessTimeOffset_ds1507_FPGAv11 = 0.926395733;

		private static double BlockTX16bitAccessTimeFactor_ds1512_FPGAv11 = 0.384533333;
		private static double BlockTX16bitAccessTimeOffset_ds1512_FPGAv11 = 0.296502667;
		private static double BlockRX16bitAccessTimeFactor_ds1512_FPGAv11 = 0.681173333;
		private static double BlockRX16bitAccessTimeOffset_ds1512_FPGAv11 = 0.3916472;
		#endregion 

		#region not FPGA_Slave_MultipleBusses

		/// <summary>
		/// This is chosen for FPGAv11 when the slave flag is false. The ds1507 dynamic TX XCP
		/// value, 12.051824, is well above the non-XCP 7.0952992, while the static XCP and non-XCP
		/// values are equal.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_FPGAv11 = 5.346936;
		private static double StaticRXFrameOverhead_ds1507_FPGAv11 = 6.450272;
		private static double DynamicTXFrameOverhead_ds1507_FPGAv11 = 7.0952992;
		private static double DynamicRXFrameOverhead_ds1507_FPGAv11 = 6.450272;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_FPGAv11 = 7.553608; 
		private static double StaticTX_XCP_FrameOverhead_ds1507_FPGAv11 = 5.346936; 
		private static double StaticRX_XCP_FrameOverhead_ds1507_FPGAv11 = 6.450272;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_FPGAv11 = 12.051824;
		private static double DynamicRX_XCP_FrameOverhead_ds1507_FPGAv11 = 7.553608; 

		private static double StaticTXFrameOverhead_ds1512_FPGAv11 = 4.583088;
		private static double StaticRXFrameOverhead_ds1512_FPGAv11 = 5.51668;
		private static double DynamicTXFrameOverhead_ds1512_FPGAv11 = 6.068348;
		private static double DynamicRXFrameOverhead_ds1512_FPGAv11 = 5.51668;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_FPGAv11 = 6.450272;
		private static double StaticTX_XCP_FrameOverhead_ds1512_FPGAv11 = 4.583088;
		private static double StaticRX_XCP_FrameOverhead_ds1512_FPGAv11 = 5.51668;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_FPGAv11 = 10.354384;
		private static double DynamicRX_XCP_FrameOverhead_ds1512_FPGAv11 = 6.450272;
		#endregion

		#region FPGA_Slave_MultipleBusses

		/// <summary>
		/// Only DS4340 and FPGAv11 have slave-multiple-busses tables. The MFR4300, ERay and default
		/// branches of the lookups never read the slave flag.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 7.553608;
		private static double StaticRXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 8.656944;
		private static double DynamicTXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 9.5226384;
		private static double DynamicRXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 8.656944;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 9.76028; 
		private static double StaticTX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 7.553608; 
		private static double StaticRX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 8.656944;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 15.361832;
		private static double DynamicRX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses = 9.76028;

		private static double StaticTXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 6.450272;
		private static double StaticRXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 7.383864;
		private static double DynamicTXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 8.1222504;
		private static double DynamicRXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 7.383864;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 8.317456;
		private static double StaticTX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 6.450272;
		private static double StaticRX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 7.383864;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 13.15516;
		private static double DynamicRX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses = 8.317456;

		#endregion

		#endregion

		#region ds1507 or ds1512 to E-Ray
		#region rx and tx blocks with 16bit memory access

		/// <summary>
		/// At ds1512 the ERay TX block values match the ds1512 MFR4200 ones (0.381786667 and
		/// 0.3412184), while the RX values differ.
		/// </summary>
		private static double BlockTX16bitAccessTimeFactor_ds1507_ERay = 0.596026667;
		private static double BlockTX16bitAccessTimeOffset_ds1507_ERay = 0.366075733;
		private static double BlockRX16bitAccessTimeFactor_ds1507_ERay = 0.867946667;
		private static double BlockRX16bitAccessTimeOffset_ds1507_ERay = 0.579876267;

		private static double BlockTX16bitAccessTimeFactor_ds1512_ERay = 0.381786667;
		private static double BlockTX16bitAccessTimeOffset_ds1512_ERay = 0.3412184;
		private static double BlockRX16bitAccessTimeFactor_ds1512_ERay = 0.68392;
		private static double BlockRX16bitAccessTimeOffset_ds1512_ERay = 0.3492936;
		#endregion 

		/// <summary>
		/// ERay has no slave variant, so these values are returned whatever
		/// IsPreparedForMultipleBussesOnCNAndIsSlave holds.
		/// </summary>
		private static double StaticTXFrameOverhead_ds1507_ERay = 5.904112;
		private static double StaticRXFrameOverhead_ds1507_ERay = 9.06284;
		private static double DynamicTXFrameOverhead_ds1507_ERay = 7.7081928;
		private static double DynamicRXFrameOverhead_ds1507_ERay = 9.06284;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1507_ERay = 10.166176;
		private static double StaticTX_XCP_FrameOverhead_ds1507_ERay = 5.904112;
		private static double StaticRX_XCP_FrameOverhead_ds1507_ERay = 9.06284;
		private static double DynamicTX_XCP_FrameOverhead_ds1507_ERay = 12.900544;
		private static double DynamicRX_XCP_FrameOverhead_ds1507_ERay = 10.166176;

		private static double StaticTXFrameOverhead_ds1512_ERay = 4.97052;
		private static double StaticRXFrameOverhead_ds1512_ERay = 7.238092;
		private static double DynamicTXFrameOverhead_ds1512_ERay = 6.4478436;
		private static double DynamicRXFrameOverhead_ds1512_ERay = 7.238092;
		private static double DynamicRXFrameWithVariableLengthOverhead_ds1512_ERay = 8.129248;
		private static double StaticTX_XCP_FrameOverhead_ds1512_ERay = 4.97052;
		private static double StaticRX_XCP_FrameOverhead_ds1512_ERay = 7.238092;
		private static double DynamicTX_XCP_FrameOverhead_ds1512_ERay = 9.505664;
		private static double DynamicRX_XCP_FrameOverhead_ds1512_ERay = 8.129248;


		#endregion

		/// <summary>
		/// Returns the static-segment transmit overhead. The result is chosen by board, then
		/// controller, then flags, with the same fallbacks as the block lookups. Example: (DS1512,
		/// FPGAv11, XCPFrame false, slave true) falls through to the third test and returns
		/// 6.450272. Because static XCP and non-XCP values are equal in every table here, XCPFrame
		/// currently changes only which field is read, not the number.
		/// </summary>
		public static double StaticTXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return StaticTXFrameOverhead_ds1507_MFR4200; 

						case ESupportedCCType.DS4340:
							// The three tests plus the final return cover all four combinations of
							// XCPFrame and the slave flag. Reaching the last return means both are
							// false.
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							return StaticTXFrameOverhead_ds1507_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							return StaticTXFrameOverhead_ds1507_FPGAv11;

						case ESupportedCCType.ERay:
							// For ERay only XCPFrame is tested; a true slave flag has no effect.
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_ERay;
							}
							return StaticTXFrameOverhead_ds1507_ERay;

						default:
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return StaticTXFrameOverhead_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return StaticTXFrameOverhead_ds1512_MFR4200; 

						case ESupportedCCType.DS4340:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							return StaticTXFrameOverhead_ds1512_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticTXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							return StaticTXFrameOverhead_ds1512_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_ERay;
							}
							return StaticTXFrameOverhead_ds1512_ERay;

						default:
							if (XCPFrame)
							{
								return StaticTX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return StaticTXFrameOverhead_ds1512_MFR4200; 
					}
				// An unlisted board uses the DS1507 MFR4200 pair and ignores both CCType and the
				// slave flag.
				default: 
					if (XCPFrame)
					{
						return StaticTX_XCP_FrameOverhead_ds1507_MFR4200;
					}
					return StaticTXFrameOverhead_ds1507_MFR4200;
			}
		}

		/// <summary>
		/// Returns the static-segment receive overhead. The branching matches StaticTXFrameOverhead
		/// line for line. Example: (DS1507, ERay, XCPFrame true, slave true) ignores the slave flag
		/// and returns StaticRX_XCP_FrameOverhead_ds1507_ERay, 9.06284.
		/// </summary>
		public static double StaticRXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return StaticRXFrameOverhead_ds1507_MFR4200; 

						case ESupportedCCType.DS4340:
							// As in the transmit lookup, the last return is the case where
							// XCPFrame and the slave flag are both false.
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							return StaticRXFrameOverhead_ds1507_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							return StaticRXFrameOverhead_ds1507_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_ERay;
							}
							return StaticRXFrameOverhead_ds1507_ERay;

						default:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return StaticRXFrameOverhead_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return StaticRXFrameOverhead_ds1512_MFR4200; 

						case ESupportedCCType.DS4340:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							return StaticRXFrameOverhead_ds1512_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return StaticRXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							return StaticRXFrameOverhead_ds1512_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_ERay;
							}
							return StaticRXFrameOverhead_ds1512_ERay; 

						default:
							if (XCPFrame)
							{
								return StaticRX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return StaticRXFrameOverhead_ds1512_MFR4200; 
					}
				default: 
					if (XCPFrame)
					{
						return StaticRX_XCP_FrameOverhead_ds1507_MFR4200;
					}
					return StaticRXFrameOverhead_ds1507_MFR4200;
			}
		}

		/// <summary>
		/// Returns the dynamic-segment transmit overhead with the same branching as the static
		/// lookups. Here XCPFrame does change the number. Example: (DS1507, MFR4300, true, false)
		/// returns 10.712, versus 9.630560427 with XCPFrame false.
		/// </summary>
		public static double DynamicTXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return DynamicTXFrameOverhead_ds1507_MFR4200; 

						case ESupportedCCType.DS4340:
							// The four XCP/slave combinations map to four different fields. For
							// example, at ds1507 with DS4340 they are 10.2176, 12.6896, 7.61376
							// and, on fall-through, 5.80096.
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							return DynamicTXFrameOverhead_ds1507_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							return DynamicTXFrameOverhead_ds1507_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_ERay;
							}
							return DynamicTXFrameOverhead_ds1507_ERay;

						default:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							return DynamicTXFrameOverhead_ds1507_MFR4200; 
					}
				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return DynamicTXFrameOverhead_ds1512_MFR4200; 

						case ESupportedCCType.DS4340:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							return DynamicTXFrameOverhead_ds1512_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							else if (!XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicTXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							return DynamicTXFrameOverhead_ds1512_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_ERay;
							}
							return DynamicTXFrameOverhead_ds1512_ERay;

						default:
							if (XCPFrame)
							{
								return DynamicTX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							return DynamicTXFrameOverhead_ds1512_MFR4200; 
					}
				default: 
					if (XCPFrame)
					{
						return DynamicTX_XCP_FrameOverhead_ds1507_MFR4200;
					}
					return DynamicTXFrameOverhead_ds1507_MFR4200; 			
			}
		}

		/// <summary>
		/// Returns the dynamic-segment receive overhead and adds ConsiderPayload, which selects the
		/// variable-length value. XCPFrame is tested first, so ConsiderPayload is ignored for XCP
		/// frames. Example: (DS1512, DS4340, XCPFrame false, ConsiderPayload true, slave true)
		/// returns DynamicRXFrameWithVariableLengthOverhead_ds1512_ds4340_SlaveMultipleBusses,
		/// 3.538253867.
		/// </summary>
		public static double DynamicRXFrameOverhead(ESupportedIOBoardType IOBoardType, ESupportedCCType CCType, bool XCPFrame, bool ConsiderPayload, bool IsPreparedForMultipleBussesOnCNAndIsSlave)
		{
			switch (IOBoardType)
			{
				case ESupportedIOBoardType.DS1507:
					switch (CCType)
					{
						case ESupportedCCType.MFR4300:
							// For MFR4300 and ERay, XCPFrame wins, then ConsiderPayload false
							// picks the plain value, and anything else gets the variable-length
							// value.
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1507_MFR4200;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1507_MFR4200; 


						case ESupportedCCType.DS4340:
							// These five tests cover the XCP cases by slave flag, then the
							// ConsiderPayload/slave combinations. The final return is only reached
							// when XCPFrame, ConsiderPayload and the slave flag are all false.
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1507_ds4340;
							}
							else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameOverhead_ds1507_ds4340_SlaveMultipleBusses;
							}
							return DynamicRXFrameOverhead_ds1507_ds4340;

						case ESupportedCCType.FPGAv11:
							// This follows the same order as the DS4340 case. For example,
							// (DS1507, FPGAv11, false, false, true) returns
							// DynamicRXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses, 8.656944.
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1507_FPGAv11;
							}
							else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameOverhead_ds1507_FPGAv11_SlaveMultipleBusses;
							}
							return DynamicRXFrameOverhead_ds1507_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_ERay;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1507_ERay;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1507_ERay; 

						// An unlisted controller on DS1507 reuses the MFR4200 values and ignores
						// the slave flag.
						default:
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1507_MFR4200;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1507_MFR4200;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1507_MFR4200; 
					}

				case ESupportedIOBoardType.DS1512:
					switch(CCType)
					{
						case ESupportedCCType.MFR4300:
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1512_MFR4200;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1512_MFR4200; 


						// This is the same five-test chain as on DS1507. The ordering matters: if
						// the ConsiderPayload tests came before the XCP tests, XCP frames with
						// ConsiderPayload true would get the variable-length value instead of the
						// XCP one.
						case ESupportedCCType.DS4340:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_ds4340;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1512_ds4340;
							}
							else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameOverhead_ds1512_ds4340_SlaveMultipleBusses;
							}
							return DynamicRXFrameOverhead_ds1512_ds4340;

						case ESupportedCCType.FPGAv11:
							if (XCPFrame && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_FPGAv11;
							}
							else if (XCPFrame && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							else if (ConsiderPayload && !IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1512_FPGAv11;
							}
							else if (ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameWithVariableLengthOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							else if (!ConsiderPayload && IsPreparedForMultipleBussesOnCNAndIsSlave)
							{
								return DynamicRXFrameOverhead_ds1512_FPGAv11_SlaveMultipleBusses;
							}
							return DynamicRXFrameOverhead_ds1512_FPGAv11;

						case ESupportedCCType.ERay:
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_ERay;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1512_ERay;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1512_ERay; 


						// An unlisted controller on DS1512 falls back to the ds1512 MFR4200
						// fields.
						default:
							if (XCPFrame)
							{
								return DynamicRX_XCP_FrameOverhead_ds1512_MFR4200;
							}
							else if (!ConsiderPayload)
							{
								return DynamicRXFrameOverhead_ds1512_MFR4200;
							}
							
							return DynamicRXFrameWithVariableLengthOverhead_ds1512_MFR4200; 
					}
				// An unlisted board ignores CCType and the slave flag and applies the
				// XCP/ConsiderPayload choice to the DS1507 MFR4200 fields. With XCPFrame false and
				// ConsiderPayload true, for example, it returns 7.263614933.
				default: 
						if (XCPFrame)
						{
							return DynamicRX_XCP_FrameOverhead_ds1507_MFR4200;
						}
						else if (!ConsiderPayload)
						{
							return DynamicRXFrameOverhead_ds1507_MFR4200;
						}
						
						return DynamicRXFrameWithVariableLengthOverhead_ds1507_MFR4200; 			
			}
		}
	}
}
