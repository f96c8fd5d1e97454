/*
 * Assigns FlexRay controller buffer numbers to a list of CC buffers while tracking how many
 * buffers are used and how much message memory they occupy, so that neither passes the limits in
 * ERayMemory. FlexRayMemoryConfig first places the slot group of the first producer key-slot
 * buffer in a static slot. It then walks the list again and numbers each buffer that still has no
 * number: dynamic-slot buffers one at a time, static-slot buffers as a whole group sharing one
 * slot id. A placement is undone when MemoryOverload reports a passed limit, and the walk goes on
 * with later buffers. The counters are passed by ref into the helpers, so assignment and removal
 * stay in step with the numbers written to the bus configuration.
 */
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using System;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using System.Globalization;
using System.Linq;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// This Class assign the per port memory for each buffer
    /// </summary>
    internal static class ERayMemoryConfigurationSupporter
    {

        /// <summary>
        /// Every Convert call here uses this fixed en-US culture rather than the thread's current
        /// culture, so results don't depend on machine settings.
        /// </summary>
        private static IFormatProvider formatProvider = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Check if the memory used by assigned buffers is greater than the FlexRay memory size
        /// </summary>
        private static bool MemoryOverload(int usedMemory, int usedBuffers)
        {
            bool flag;

            int numberOfBuffers = ERayMemory.BuffersCount;
            // The limits are inclusive: reaching exactly BuffersCount buffers or exactly
            // FlexRayMemorySize memory is still allowed, and only going past either one counts as
            // overload.
            flag = (usedBuffers > numberOfBuffers) || (usedMemory > ERayMemory.FlexRayMemorySize);
            return flag;
        }

        /// <summary>
        /// Calculate the memory occupied by the assigned buffer
        /// </summary>
        private static int CalculateMemoryUsedByFrame(int payloadLength)
        {
            // Memory for one frame is twice the payload length plus the fixed frame overhead.
            int memoryUsedByFrame = 2 * payloadLength + Convert.ToInt32(ERayMemory.FrameOverheadInMemory, formatProvider);

            // Rounds up to the next multiple of 4. A raw size of 30 gives remainder 2 and becomes
            // 32. A raw size of 32 gives remainder 4, which the check leaves unchanged.
            int remainder = 4 - memoryUsedByFrame % 4;
            if (remainder < 4)
            {
                memoryUsedByFrame = memoryUsedByFrame + remainder;
            }

            return memoryUsedByFrame;

        }

        /// <summary>
        /// Assign all buffers which have the same slot id
        /// </summary>
        private static void AssignSameSlotIDBuffers(IBusCfgData busCfgData,
            IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, uint slotID, ref int bufferNumber, ref int usedMemory)
        {

            IBusCfgCCBufferRelations busCfgCCBufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> busCfgPayloadLength = busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<uint?> busCfgBufferNumber = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> kMatrixLPDUSlotId = kMatrixData.Entities.LPDU.Data.SlotId;

            // Scans the whole list and numbers, in list order starting at bufferNumber, every
            // buffer whose LPDU has the given slot id, overwriting any number it already had. The
            // ref counters let the caller see the next free number and the new memory total.
            foreach (var buffer in buffers)
            {
                // First throws if a buffer has no bus LPDU or that LPDU has no ECU LPDU reference,
                // so every buffer must have both.
                var busCfgLPDU = busCfgCCBufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var ecuLPDU = busCfgLPDURelations.ECULPDURef.Children(busCfgLPDU).First();

                // A missing slot id or payload length converts to 0, because Convert turns a null
                // object into zero.
                uint tempSlotId = Convert.ToUInt32(kMatrixLPDUSlotId.GetValue(ecuLPDU), formatProvider);
                int tempPayloadLength = Convert.ToInt32(busCfgPayloadLength.GetValue(buffer), formatProvider);

                if (tempSlotId == slotID)
                {
                    busCfgBufferNumber.SetValue(buffer, (uint)bufferNumber);
                    bufferNumber++;
                    usedMemory += CalculateMemoryUsedByFrame(tempPayloadLength);
                }
            }

        }

        /// <summary>
        /// Remove all assigned buffers which have the same slot id
        /// </summary>
        private static void RemoveSameSlotIDBuffers(IBusCfgData busCfgData,
            IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, uint slotID, ref int bufferNumber, ref int usedMemory)
        {

            IBusCfgCCBufferRelations busCfgCCBufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> busCfgPayloadLength = busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<uint?> busCfgBufferNumber = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> kMatrixLPDUSlotId = kMatrixData.Entities.LPDU.Data.SlotId;

            // Reverses AssignSameSlotIDBuffers for the same slot id. It clears each matching
            // buffer's number and gives back one buffer and its frame memory, so the counter
            // returns to the value the group started at and those numbers are handed out again.
            foreach (var buffer in buffers)
            {
                var busCfgLPDU = busCfgCCBufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var ecuLPDU = busCfgLPDURelations.ECULPDURef.Children(busCfgLPDU).First();

                uint tempSlotId = Convert.ToUInt32(kMatrixLPDUSlotId.GetValue(ecuLPDU), formatProvider);
                int tempPayloadLength = Convert.ToInt32(busCfgPayloadLength.GetValue(buffer), formatProvider);

                if (tempSlotId == slotID)
                {
                    busCfgBufferNumber.SetValue(buffer, null);
                    bufferNumber--;
                    usedMemory -= CalculateMemoryUsedByFrame(tempPayloadLength);
                }
            }
        }

        /// <summary>
        /// Assign the buffers on the FlexRay memory
        /// </summary>
        internal static void FlexRayMemoryConfig(IBusCfgData busCfgData, IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, uint lastStaticSlotId, out int lastStaticBuffer)
        {

            IBusCfgCCBufferRelations busCfgCCBufferRelations = busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations busCfgLPDURelations = busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> busCfgPayloadLength = busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<uint?> busCfgBufferNumber = busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<EBufferDirection?> BufferDirection = busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<int?> kMatrixLPDUSlotId = kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<EFlexRayKeySlotType?> FlexRayKeySlotType = busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;

            bool memoryOverload = false;

            // Next buffer number to hand out, which equals the count of buffers assigned so far.
            int numberOfAssignedBuffers = 0;
            int numberOfUsedMemory = 0;

            // Highest buffer number in use when the latest static slot group fit; stays 0 if no
            // static group fit.
            int tempLastStaticBuffer = 0;

            foreach (var buffer in buffers)
            {
                var busCfgLPDU = busCfgCCBufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                var ecuLPDU = busCfgLPDURelations.ECULPDURef.Children(busCfgLPDU).First();

                uint slotId = Convert.ToUInt32(kMatrixLPDUSlotId.GetValue(ecuLPDU), formatProvider);
                int payloadLength = Convert.ToInt32(busCfgPayloadLength.GetValue(buffer), formatProvider);
                // .Value throws if a buffer has no direction set.
                var bufferDirection = BufferDirection.GetValue(buffer).Value;
                bool isKeySlot = false;
                if (bufferDirection == EBufferDirection.Producer)
                {
                    // Only producer buffers can be key slots. The key frame type is read from the
                    // bus LPDU, and any value other than e_Null counts.
                    isKeySlot = FlexRayKeySlotType.GetValue(busCfgLPDU).Value != EFlexRayKeySlotType.e_Null;
                }

                // check if the Slot id belongs to the static Slots to be able to deal with it in a special way
                if (isKeySlot && slotId <= lastStaticSlotId)
                {
                    // Assign all buffers which have the same slot id
                    AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, slotId, ref numberOfAssignedBuffers, ref numberOfUsedMemory);

                    //Check the Memory overload
                    memoryOverload = MemoryOverload(numberOfUsedMemory, numberOfAssignedBuffers);
                    // If the group doesn't fit, it is removed again and this loop ends without
                    // setting tempLastStaticBuffer. Those buffers stay unnumbered and are tried
                    // again in the second loop.
                    if (memoryOverload)
                    {
                        RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, slotId, ref numberOfAssignedBuffers, ref numberOfUsedMemory);
                        break;
                    }

                    tempLastStaticBuffer = numberOfAssignedBuffers - 1;
                    // Only the first matching key-slot buffer is handled here, so its slot group
                    // always gets the lowest numbers, starting at 0.
                    break;
                }

            }


            /* Start to assign the rest of the FlexRay buffers and check for overload both of the memory and the
             * reseved buffers*/
            foreach (var buffer in buffers)
            {
                // Buffers that already have a number are skipped. These are the key-slot group
                // from above and members of static groups numbered earlier in this loop.
                if (busCfgBufferNumber.GetValue(buffer) == null)
                {

                    var busCfgLPDU = busCfgCCBufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                    var ecuLPDU = busCfgLPDURelations.ECULPDURef.Children(busCfgLPDU).First();

                    uint slotId = Convert.ToUInt32(kMatrixLPDUSlotId.GetValue(ecuLPDU), formatProvider);
                    int payloadLength = Convert.ToInt32(busCfgPayloadLength.GetValue(buffer), formatProvider);

                    // Example with lastStaticSlotId 60: a buffer in slot 70 takes the next single
                    // number. A buffer in slot 5 pulls in every buffer with slot 5, so two such
                    // buffers get consecutive numbers, and the second is skipped when the loop
                    // reaches it.
                    if (slotId > lastStaticSlotId)
                    {
                        busCfgBufferNumber.SetValue(buffer, (uint)numberOfAssignedBuffers);
                        numberOfAssignedBuffers++;
                        numberOfUsedMemory += CalculateMemoryUsedByFrame(payloadLength);
                    }
                    else
                    {
                        AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, slotId, ref numberOfAssignedBuffers, ref numberOfUsedMemory);
                    }

                    memoryOverload = MemoryOverload(numberOfUsedMemory, numberOfAssignedBuffers);
                    // An overload undoes only the placement made in this iteration, and the loop
                    // continues, so later, smaller buffers may still fit. The rejected buffers
                    // keep a null number.
                    if (memoryOverload)
                    {
                        if (slotId > lastStaticSlotId)
                        {
                            busCfgBufferNumber.SetValue(buffer, null);
                            numberOfAssignedBuffers--;
                            numberOfUsedMemory -= CalculateMemoryUsedByFrame(payloadLength);
                        }
                        else
                        {
                            RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers, slotId, ref numberOfAssignedBuffers, ref numberOfUsedMemory);
                        }
                    }
                    else if (slotId <= lastStaticSlotId)
                    {
                        // Updated only after a static group fits, so a rejected group never moves
                        // it.
                        tempLastStaticBuffer = numberOfAssignedBuffers - 1;
                    }

                }
            }

            lastStaticBuffer = tempLastStaticBuffer;

        }


    }
}
