/*
 * Assigns consecutive buffer numbers, starting at 0, to the communication controller buffers of an
 * MFR4200 configuration while the count stays within MFR4200Memory.BuffersCount. Buffers whose
 * LPDU slot id is above lastStaticSlotId are numbered one at a time. For a static slot, all
 * buffers sharing that slot id are numbered together and, if they do not fit, cleared together. A
 * first pass handles the first producer buffer of a key slot; a second pass numbers the remaining
 * unnumbered buffers in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using System.Globalization;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal static class MFR4200MemoryConfigurationSupporter
    {
        /// <summary>
        /// Fixed culture for the slot id conversions. A null slot id converts to 0, and a negative
        /// one makes Convert.ToUInt32 throw OverflowException.
        /// </summary>
        static IFormatProvider formatProvider = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// True only once the count exceeds the buffer count; a count equal to BuffersCount still
        /// fits.
        /// </summary>
        private static bool IsMemoryFull(int usedBuffers)
        {
	        return (usedBuffers > MFR4200Memory.BuffersCount);
        }

        /// <summary>
        /// Numbers each buffer in the list whose slot id equals slotID and advances bufferNumber
        /// once per buffer. The slot id is found by following the buffer to its bus-configuration
        /// LPDU and from there to the ECU LPDU.
        /// </summary>
        private static void AssignSameSlotIDBuffers(IBusCfgData busCfgData,IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, uint slotID, ref int bufferNumber)
        {
            IBusCfgCCBufferRelations bufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> bNumberAccessor = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor = kMatrixData.Entities.LPDU.Data.SlotId;

            foreach (var buffer in buffers)
            {
                var busCfgLPDU = bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var eculpdu = lpduRelations.ECULPDURef.Children(busCfgLPDU).First();
                uint currentSlotID = Convert.ToUInt32(slotIdAccessor.GetValue(eculpdu), formatProvider);

                if (currentSlotID == slotID)
                {
                    bNumberAccessor.SetValue(buffer, (uint)bufferNumber);
                    ++bufferNumber;
                }
            }
        }

        /// <summary>
        /// Reverses AssignSameSlotIDBuffers for the same slot: it clears the number of each
        /// matching buffer and decrements bufferNumber once per buffer, so the counter returns to
        /// its value from before the group was assigned.
        /// </summary>
        private static void RemoveSameSlotIDBuffers(IBusCfgData busCfgData, IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, uint slotID, ref int bufferNumber)
        {
            IBusCfgCCBufferRelations bufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> bNumberAccessor = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor = kMatrixData.Entities.LPDU.Data.SlotId;

            foreach (var buffer in buffers)
            {
                var busCfgLPDU = bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var eculpdu = lpduRelations.ECULPDURef.Children(busCfgLPDU).First();
                uint currentSlotID = Convert.ToUInt32(slotIdAccessor.GetValue(eculpdu), formatProvider);

                if (currentSlotID == slotID)
                {
                    bNumberAccessor.SetValue(buffer, null);
                    --bufferNumber;
                }
            }
        }

        internal static void FlexRayMemoryConfig(IBusCfgData busCfgData, IKMatrixData kMatrixData,
            ref IList<IObjectBase> buffers, uint lastStaticSlotId)
        {
            IBusCfgCCBufferRelations bufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> bNumberAccessor = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor = kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<EBufferDirection?> bDirectionAccessor = busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<EFlexRayKeySlotType?> keySlotAccessor = busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;

            bool canHandleAllBuffers = false;

            // set for key slots "ExclusiveTransmit" buffers 
            int bufferNumber = 0;
            
            // Only the first producer buffer whose LPDU has a key slot type other than e_Null is
            // handled, because every branch below ends the loop with break.
            foreach (var buffer in buffers)
            {
                var busCfgLPDU = bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var eculpdu = lpduRelations.ECULPDURef.Children(busCfgLPDU).First();
                uint currentSlotID = Convert.ToUInt32(slotIdAccessor.GetValue(eculpdu), formatProvider);

                var bDirection = bDirectionAccessor.GetValue(buffer);
                
                bool conditionMet = (bDirection.Value == EBufferDirection.Producer && keySlotAccessor.GetValue(busCfgLPDU).Value != EFlexRayKeySlotType.e_Null);
                if (conditionMet)
                {
                    if (currentSlotID > lastStaticSlotId)
                    {
                        bNumberAccessor.SetValue(buffer, (uint)bufferNumber);
                        bufferNumber++;
                        
                    }
                    else
                    {
                        AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, currentSlotID, ref bufferNumber);
                    }
                    
                    // canHandleAllBuffers is true here when the new count exceeds BuffersCount. A
                    // false result keeps the key slot numbers and stops; a true result falls
                    // through to roll them back.
                    canHandleAllBuffers = IsMemoryFull(bufferNumber);
                    
                    if (!canHandleAllBuffers)
                    {
                        break;
                    }
                    
                    // The rollback mirrors the assignment: a single buffer for a slot above
                    // lastStaticSlotId, otherwise the whole static slot group.
                    if (currentSlotID > lastStaticSlotId)
                    {
                        bNumberAccessor.SetValue(buffer, null);
                        bufferNumber--;
                        break;
                    }
                    RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, currentSlotID, ref bufferNumber);
                    break;
                }
            }

            // set other buffers (counter keyslot ExclusiveTransmit buffers)
            foreach (var buffer in buffers)
            {
                // Skips buffers numbered in the first pass or as part of an earlier static slot
                // group, so each group is assigned only once.
                if (bNumberAccessor.GetValue(buffer) != null)
                {
                    continue;
                }
                var busCfgLPDU = bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var eculpdu = lpduRelations.ECULPDURef.Children(busCfgLPDU).First();
                uint currentSlotID = Convert.ToUInt32(slotIdAccessor.GetValue(eculpdu), formatProvider);


                if (currentSlotID > lastStaticSlotId)
                {
                    bNumberAccessor.SetValue(buffer, (uint)bufferNumber);
                    bufferNumber++;
                   
                }
                else
                {
                    AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, currentSlotID, ref bufferNumber);
                }
                // Unlike the first pass, this loop does not stop when memory is exceeded; it
                // removes the group just added and keeps trying later buffers. Example: with
                // bufferNumber at 3 and a static slot of two buffers, numbers 3 and 4 are set and
                // the counter becomes 5. If 5 exceeds BuffersCount, both are cleared and the
                // counter returns to 3, so a later single buffer may still fit.
                canHandleAllBuffers = IsMemoryFull(bufferNumber);
                
                if (canHandleAllBuffers)
                {
                    if (currentSlotID > lastStaticSlotId)
                    {
                        bNumberAccessor.SetValue(buffer, null);
                        bufferNumber--;
                    }
                    else
                    {
                        RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, currentSlotID, ref bufferNumber);
                    }
                }
            }
        }
    }
}
