/*
 * Works out how a set of FlexRay controller buffers is laid out in the controller's message
 * memory. It picks two payload segment sizes, splits the buffers into two groups by payload, and
 * writes a buffer number onto each buffer that still fits. FlexRayMemoryConfig drives the whole
 * process: it reads payload, direction and slot data through accessors on the bus configuration
 * and the matrix data, then calls the private helpers to number buffers, check the memory and
 * buffer-count limits, and undo the last numbering when a limit is passed. Receive buffers in
 * slots up to lastStaticSlotId are numbered together with the other buffers of the same slot. The
 * numbers written into the data model are the only shared state; the running counters travel
 * between the helpers through ref parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.FlexRayMM.FlexRayDataModel.Interfaces;
using torneTec.FlexRayMM.FlexRayDataModel;
using TorneTec.Hbc.Data;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    /// <summary>
    /// Stateless helper: every method takes the data models as arguments, and nothing is kept
    /// between calls apart from the culture field.
    /// </summary>
    internal static class MFR4300MemoryConfigurationSupporter
    {

        /// <summary>
        /// Culture passed to every Convert call here, so any text value is read the same way
        /// whatever the current culture is.
        /// </summary>
        private static IFormatProvider formatProvider = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Numbers every buffer in the given list whose matrix LPDU has the given slot id, one
        /// after another starting at bufferNumber, and adds one frame of segmentSize to usedMemory
        /// for each. For example, bufferNumber 4 with three matching buffers writes 4, 5 and 6 and
        /// leaves bufferNumber at 7. Matching buffers are overwritten even if they already carry a
        /// number.
        /// </summary>
        private static void AssignSameSlotIDBuffers(IBusCfgData busCfgData, 
        IKMatrixData kMatrixData,  ref IList<IObjectBase> buffers,
        uint slotID, ref int bufferNumber, ref int usedMemory, int segmentSize)
        {
            IBusCfgCCBufferRelations bufferRelations = 
                busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelation = 
                busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> occupiedBufferNumberAccessor = 
                busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor = 
                kMatrixData.Entities.LPDU.Data.SlotId;

            foreach (IObjectBase buffer in buffers)
            {
                // Each buffer needs at least one child LPDU, and that LPDU at least one referenced
                // matrix LPDU; otherwise First() throws InvalidOperationException.
                IObjectBase busCfgLPDU =
                    bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                IObjectBase kMatrixLPDU =
                    lpduRelation.ECULPDURef.Children(busCfgLPDU).First();
                // A missing slot id converts to 0, and a negative one throws OverflowException.
                uint currentSlotID = Convert.ToUInt32(
                    slotIdAccessor.GetValue(kMatrixLPDU), formatProvider);

                
                if (currentSlotID == slotID)
                {
                    occupiedBufferNumberAccessor.SetValue(buffer, 
                        Convert.ToUInt32(bufferNumber));

                    bufferNumber = bufferNumber + 1;

                    usedMemory = usedMemory + CalculateMemoryUsedByFrame(segmentSize);
                }
            }
        }

        /// <summary>
        /// Inverse of AssignSameSlotIDBuffers: clears the number of every matching buffer and moves
        /// both counters back by one buffer and one frame each. It restores the earlier counters
        /// only when given the same list, slot and segment size as the assignment it undoes.
        /// </summary>
        private static void RemoveSameSlotIDBuffers(IBusCfgData busCfgData,
        IKMatrixData kMatrixData, ref IList<IObjectBase> buffers,
        uint slotID, ref int bufferNumber, ref int usedMemory, int segmentSize)
        {
            IBusCfgCCBufferRelations bufferRelations =
                busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelation = 
                busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> occupiedBufferNumberAccessor = 
                busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor =
                kMatrixData.Entities.LPDU.Data.SlotId;

            foreach (IObjectBase buffer in buffers)
            {
                IObjectBase busCfgLPDU =
                    bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                IObjectBase kMatrixLPDU =
                    lpduRelation.ECULPDURef.Children(busCfgLPDU).First();
                uint currentSlotID = Convert.ToUInt32(
                    slotIdAccessor.GetValue(kMatrixLPDU), formatProvider);


                if (currentSlotID == slotID)
                {
                    // A null number marks the buffer as unplaced, which is how
                    // GetTheBestOptimalFrameSize and AssignAllBuffersWithSize find the buffers
                    // still to number.
                    occupiedBufferNumberAccessor.SetValue(buffer, null);

                    bufferNumber = bufferNumber - 1;

                    usedMemory = usedMemory - CalculateMemoryUsedByFrame(segmentSize);
                }
            }
        }

        /// <summary>
        /// Memory that one frame takes in a segment: twice the segment size plus the fixed
        /// overhead, so a segment size of 16 gives 32 plus the overhead. Every caller passes a
        /// segment size rather than the buffer's own payload, so a short payload in a long segment
        /// costs the full segment.
        /// </summary>
        private static int CalculateMemoryUsedByFrame(int segmentSize)
        {
            int numberOfBytes = 2 * segmentSize +
                    Convert.ToInt32(MFR4300Memory.FrameOverheadInMemory, formatProvider);
            
            return numberOfBytes;
        }

        /// <summary>
        /// True when the current numbering no longer fits. That happens when more buffers are
        /// numbered than the controller type allows, or when usedMemory exceeds the memory left
        /// after reserving one frame per segment. A segment size of 0 still reserves the overhead
        /// of one frame.
        /// </summary>
        private static bool MemoryOverload(int usedMemory, int usedBuffers,
        int segment1Size, int segment2Size, ESupportedCCType CCType, 
        bool DualChannelMode)
        {
            bool memoryOverloaded;
            int totalBuffersCount;

            int memoryForFrames =  CalculateMemoryUsedByFrame(segment1Size) +
                CalculateMemoryUsedByFrame(segment2Size);

            // In dual channel mode the reserved frames are counted twice.
            if(DualChannelMode == true)
            {
                memoryForFrames = memoryForFrames*2;
            }

            // The buffer limit depends on the controller type; any type other than the two named
            // ones uses the PFR4310 count.
            if (CCType == ESupportedCCType.DS181_PCC)
            {
                totalBuffersCount = MFR4300Memory.BuffersCount;
            }
            else if (CCType == ESupportedCCType.DS181_FIUC)
            {
                totalBuffersCount = MFR4300Memory.FPGAv11BuffersCount;
            }
            else
            {
                totalBuffersCount = MFR4300Memory.PFR4310BuffersCount;
            }

            // If the reserved frames alone exceed the memory size, the result is always true, so
            // every addition checked against it gets undone.
            if (MFR4300Memory.FlexRayMemorySize >= memoryForFrames)
            {
                memoryOverloaded = (usedBuffers > totalBuffersCount ||
                    usedMemory > MFR4300Memory.FlexRayMemorySize - memoryForFrames);
            }
            else
            {
                memoryOverloaded = true;
            }

            return memoryOverloaded;
        }

        /// <summary>
        /// Chooses the two segment sizes and numbers as many buffers as fit. It returns the sizes,
        /// the last buffer number of segment 1 and the last number used overall. The steps depend
        /// on each other in order: the sizes are needed to split the buffers, the split lists are
        /// needed for numbering, and the final renumbering relies on each group having been
        /// numbered from 0. Numbers are written straight into busCfgData; the caller's list itself
        /// is not reordered. Buffers that already carry a number on entry are skipped by the
        /// optimisation loop.
        /// </summary>
        internal static void FlexRayMemoryConfig(IBusCfgData busCfgData,
        IKMatrixData kMatrixData, ref IList<IObjectBase> buffers, 
        uint lastStaticSlotId, out int segment1Size, out int segment2Size, 
        out int lastBufferInSegment1, out int lastUtilizedBuffer, 
        ESupportedCCType CCType, bool DualChannelMode)
        {

            IBusCfgCCBufferRelations bufferRelations =
                busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelation = 
                busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> occupiedBufferNumberAccessor = 
                busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor = 
                kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<uint?> sizeOfBufferElementAccessor = 
                busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<EBufferDirection?> bufferKindAccessor = 
                busCfgData.Entities.CCBuffer.Data.BufferDirection;
            IDataAccessor<EFlexRayKeySlotType?> keyTypeAccessor = 
                busCfgData.Entities.LPDU.Data.FlexRayKeyFrameType;
            IList<IObjectBase> buffersSegment1 = new List<IObjectBase>();
            ArrayList possibleSegmentsSize = new ArrayList();
            IList<IObjectBase> buffersSegment2 = new List<IObjectBase>();

            // With an empty buffer list both sizes stay 0, and both last-buffer outputs end up as
            // -1.
            segment1Size = 0;
            segment2Size = 0;
            lastBufferInSegment1 = 0;
            lastUtilizedBuffer = 0;


            //---------------------------------------------
            // Segment is based on the payload of the longest buffer!!!
            //---------------------------------------------

            int currentBufferSize;

            // Segment 1 size becomes the largest payload, and the distinct payloads, in order of
            // first appearance, become the candidates for segment 2. An unset payload converts to
            // 0.
            foreach (IObjectBase buffer in buffers)
            {
                currentBufferSize = Convert.ToInt32(
                    sizeOfBufferElementAccessor.GetValue(buffer), formatProvider);
                //biggest buffer size as segment 1 size
                if (currentBufferSize > segment1Size)
                {
                    segment1Size = currentBufferSize;
                }

                // ArrayList.Contains compares the boxed ints with Equals, so repeated payload
                // values are stored once.
                if (!possibleSegmentsSize.Contains(currentBufferSize))
                {
                    possibleSegmentsSize.Add(currentBufferSize);
                }
            }


            int usedMemory;
            int bufferSize;


            //---------------------------------------------
            // Segment 2 size
            //---------------------------------------------

            int totalClippedMemory = 0;
            bool firstSize = true;


            // For each candidate, totals the padding wasted if buffers up to that size sit in a
            // segment of that size and larger ones in segment 1. With payloads 8, 2 and 2,
            // candidate 8 wastes 0+6+6 = 12 and candidate 2 wastes 0+0+0 = 0, so segment 2 becomes
            // 2. The strict comparison keeps the earlier candidate on ties.
            foreach (int currentSize in possibleSegmentsSize)
            {
                usedMemory = 0;

                //buffers that need more space than segmentSize, will have clipped
                //space, the next value aims to calculate assuming every buffer
                //is not going to use more than the segment
                foreach (IObjectBase buffer in buffers)
                {
                    bufferSize = Convert.ToInt32(
                        sizeOfBufferElementAccessor.GetValue(buffer), formatProvider);
                    if (currentSize >= bufferSize)
                    {
                        usedMemory += currentSize - bufferSize;
                    }
                    else
                    {
                        usedMemory += segment1Size - bufferSize;
                    }
                }

                // Every total is zero or more, so without firstSize no candidate could beat the
                // starting value of 0; the flag makes the first candidate the initial choice.
                if ((usedMemory < totalClippedMemory) || firstSize)
                {
                    firstSize = false;
                    segment2Size = currentSize;
                    totalClippedMemory = usedMemory;
                }
            }

            // When the best candidate is the largest payload, one segment covers every buffer and
            // segment 2 size is reported as 0.
            if (segment2Size == segment1Size)
            {
                segment2Size = 0;
            }


            //---------------------------------------------
            // Frame to segment association
            //---------------------------------------------

            int frameSize;

            // With segment 1 larger, buffers that fit segment 2 go there and the rest go to
            // segment 1. If segment 2 size is 0, only payload-0 buffers land in segment 2. The
            // else branch is reached only when both sizes are 0, and then every buffer has payload
            // 0 and goes to segment 1.
            foreach (IObjectBase buffer in buffers)
            {
                frameSize = Convert.ToInt32(
                    sizeOfBufferElementAccessor.GetValue(buffer), formatProvider);

                if (segment1Size > segment2Size)
                {
                    if (frameSize <= segment2Size)
                    {
                        buffersSegment2.Add(buffer);
                    }
                    else
                    {
                        buffersSegment1.Add(buffer);
                    }
                }
                else
                {
                    if (frameSize <= segment1Size)
                    {
                        buffersSegment1.Add(buffer);
                    }
                    else
                    {
                        buffersSegment2.Add(buffer);
                    }
                }
            }

            // Bufers with defined size are associated with the segment
            // they are using

            ArrayList.Adapter((IList)buffersSegment1).Sort(new BufferPayloadComparer(busCfgData));
            ArrayList.Adapter((IList)buffersSegment1).Reverse();

            ArrayList.Adapter((IList)buffersSegment2).Sort(new BufferPayloadComparer(busCfgData));
            ArrayList.Adapter((IList)buffersSegment2).Reverse();


            // Counters shared by all the numbering below. usedMemory totals frame memory over both
            // segments, and each segment's count is also its next free buffer number.
            usedMemory = 0;
            int usedBuffersSegment1 = 0;
            int usedBuffersSegment2 = 0;

            IObjectBase busCfgLPDU;
            IObjectBase kMatrixLPDU;
            uint bufferSlotId;
            bool isRxNonKeySlotBuffer;
            bool memoryOverloaded = false;

            // Walks the full list but handles only the first receive buffer whose LPDU is not a
            // startup key slot. Direction must be set on every buffer visited, and key type on
            // receive buffers, because .Value on an empty nullable throws
            // InvalidOperationException.
            foreach (IObjectBase buffer in buffers)
            {
                busCfgLPDU =
                    bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                kMatrixLPDU =
                    lpduRelation.ECULPDURef.Children(busCfgLPDU).First();
                bufferSlotId = Convert.ToUInt32(
                    slotIdAccessor.GetValue(kMatrixLPDU), formatProvider);

                // Rx buffers that are not startup key slots
                isRxNonKeySlotBuffer =
                    (bufferKindAccessor.GetValue(buffer).Value == EBufferDirection.Consumer &&
                    keyTypeAccessor.GetValue(busCfgLPDU).Value != EFlexRayKeySlotType.e_Startup);

                if (isRxNonKeySlotBuffer)
                {
                    if (buffersSegment1.Contains(buffer))
                    {
                        // A slot after lastStaticSlotId gets a number of its own. A slot up to it
                        // numbers every buffer of that slot in the full list, not just this
                        // segment's, using segment 1's size.
                        if (bufferSlotId > lastStaticSlotId)
                        {
                            occupiedBufferNumberAccessor.SetValue(buffer,
                                Convert.ToUInt32(usedBuffersSegment1));

                            usedMemory += CalculateMemoryUsedByFrame(segment1Size);

                            usedBuffersSegment1 = usedBuffersSegment1 + 1;
                        }
                        else
                        {
                            AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers,
                                bufferSlotId, ref usedBuffersSegment1, ref usedMemory, segment1Size);
                        }

                        // Memory used by buffers
                        memoryOverloaded = (MemoryOverload(usedMemory, usedBuffersSegment1
                        + usedBuffersSegment2, segment1Size, segment2Size, CCType, DualChannelMode));

                        if (memoryOverloaded)
                        {
                            if (bufferSlotId > lastStaticSlotId)
                            {
                                occupiedBufferNumberAccessor.SetValue(buffer, null);

                                usedBuffersSegment1 = usedBuffersSegment1 - 1;
                            }
                            else
                            {
                                RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers,
                                    bufferSlotId, ref usedBuffersSegment1, ref usedMemory, segment1Size);
                            }
                        }                        
                    }
                    else
                    {
                        // Same steps for a buffer in segment 2, using segment 2's size and count.
                        if (bufferSlotId > lastStaticSlotId)
                        {
                            occupiedBufferNumberAccessor.SetValue(buffer,
                                Convert.ToUInt32(usedBuffersSegment2));

                            usedMemory += CalculateMemoryUsedByFrame(segment2Size);

                            usedBuffersSegment2 = usedBuffersSegment2 + 1;
                        }
                        else
                        {
                            AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers,
                                bufferSlotId, ref usedBuffersSegment2, ref usedMemory, segment2Size);
                        }

                        memoryOverloaded = (MemoryOverload(usedMemory, usedBuffersSegment1
                            + usedBuffersSegment2, segment1Size, segment2Size, CCType, DualChannelMode));

                        if (memoryOverloaded)
                        {
                            if (bufferSlotId > lastStaticSlotId)
                            {
                                occupiedBufferNumberAccessor.SetValue(buffer, null);

                                usedBuffersSegment2 = usedBuffersSegment2 - 1;
                            }
                            else
                            {
                                RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffers,
                                    bufferSlotId, ref usedBuffersSegment2, ref usedMemory, segment2Size);
                            }
                        }
                    }
                    // Ends the scan after the first qualifying buffer; the remaining unnumbered
                    // buffers are left to the loop below.
                    break;
                }
            }



            //---------------------------------------------
            // Optimization:
            // - Checks possibility of reducing segments size
            // - Allocates and organizes buffers and bufferNumber
            //---------------------------------------------

            int bestOptimalBufferSize1;
            int bestOptimalBufferSize2;
            int memoreyWithBufferSize1;
            int memoreyWithBufferSize2;

            bool allBufferAssigned1 = false;
            bool allBufferAssigned2 = false;

            // Greedy fill: each round, both segments report the least padding among their
            // unnumbered buffers and the payload that gives it. The segment with less padding,
            // segment 1 on a tie, then numbers all its unnumbered buffers of that payload. The
            // loop stops as soon as a call returns true, which means either a limit was hit or no
            // unnumbered buffer of that payload was left.
            while (!allBufferAssigned1 && !allBufferAssigned2)
            {
                memoreyWithBufferSize1 =
                GetTheBestOptimalFrameSize(busCfgData, buffersSegment1, segment1Size,
                    out bestOptimalBufferSize1);
                memoreyWithBufferSize2 =
                GetTheBestOptimalFrameSize(busCfgData, buffersSegment2, segment2Size,
                    out bestOptimalBufferSize2);

                if ((memoreyWithBufferSize1 <= memoreyWithBufferSize2)
                    || allBufferAssigned2)
                {
                    allBufferAssigned1 = AssignAllBuffersWithSize(busCfgData,
                    kMatrixData, buffersSegment1, lastStaticSlotId, bestOptimalBufferSize1,
                    ref usedBuffersSegment1, ref usedMemory, ref segment1Size,
                    usedBuffersSegment2, segment2Size, CCType, DualChannelMode);
                    
                }
                else
                {
                    allBufferAssigned2 = AssignAllBuffersWithSize(busCfgData,
                    kMatrixData, buffersSegment2, lastStaticSlotId, bestOptimalBufferSize2,
                    ref usedBuffersSegment2, ref usedMemory, ref segment2Size,
                    usedBuffersSegment1, segment1Size, CCType, DualChannelMode);
                }
            }

            IList<IObjectBase> workingBuffersSegment;

            // Joins the two numberings into one range by shifting the second group past
            // lastBufferInSegment1. For example, three buffers in segment 1 (0 to 2) and two in
            // segment 2 (0 to 1) give lastBufferInSegment1 = 2, segment 2 numbers 3 and 4, and
            // lastUtilizedBuffer = 4. When only segment 2 numbered anything, its numbers form the
            // first range and segment 1's list is the one shifted.
            if (usedBuffersSegment1 == 0 && usedBuffersSegment2 > 0)
            {
                lastBufferInSegment1 = usedBuffersSegment2 - 1;
                lastUtilizedBuffer = usedBuffersSegment1 +
                    usedBuffersSegment2 - 1;
                workingBuffersSegment = buffersSegment1;
            }
            else
            {
                lastBufferInSegment1 = usedBuffersSegment1 - 1;
                lastUtilizedBuffer = usedBuffersSegment1 +
                    usedBuffersSegment2 - 1;
                workingBuffersSegment = buffersSegment2;
            }

            /////////////////////////////////////////////////
            //dynamic buffers
            /////////////////////////////////////////////////
            uint currentBufferNumber;
            // Only buffers that carry a number are shifted; unnumbered ones stay null.
            foreach (IObjectBase buffer in workingBuffersSegment)
            {
                if (occupiedBufferNumberAccessor.GetValue(buffer) != null)
                {
                    currentBufferNumber = Convert.ToUInt32(
                        occupiedBufferNumberAccessor.GetValue(buffer), formatProvider);
                    currentBufferNumber +=
                        Convert.ToUInt32(lastBufferInSegment1) + 1;
                    occupiedBufferNumberAccessor.SetValue(buffer,
                        currentBufferNumber);
                }
            }

            //If first rows are empty, size of segment 2 is set to 0
            if (lastBufferInSegment1 == lastUtilizedBuffer)
            {
                segment2Size = 0;
            }
        }


        /// <summary>
        /// Finds, among a segment's unnumbered buffers, the payload that leaves the least padding
        /// in a segment of segmentSize. It returns that padding and puts the payload in
        /// bestOptimalBufferSize, keeping the first buffer on ties. With segment size 8 and
        /// unnumbered payloads 6, 8 and 10, the paddings are 2, 0 and the full memory size, so it
        /// returns 0 with a best size of 8. If no unnumbered buffer fits, it returns
        /// FlexRayMemorySize with a best size of 0.
        /// </summary>
        private static int GetTheBestOptimalFrameSize(IBusCfgData busCfgData,
        IList<IObjectBase> buffersSegment, int segmentSize, out int bestOptimalBufferSize)
        {
            IDataAccessor<uint?> occupiedBufferNumberAccessor =
                        busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<uint?> sizeOfBufferElementAccessor =
                busCfgData.Entities.CCBuffer.Data.PayloadLength;
            
            bestOptimalBufferSize = 0;
            int optimalMemory = MFR4300Memory.FlexRayMemorySize;

            int bufferSize;
            int clippedSpaceSize;

            foreach (IObjectBase buffer in buffersSegment)
            {
                if (occupiedBufferNumberAccessor.GetValue(buffer) == null)//not asigned
                {

                    bufferSize = Convert.ToInt32(
                        sizeOfBufferElementAccessor.GetValue(buffer), formatProvider);
                    clippedSpaceSize = segmentSize - bufferSize;
                    // A payload larger than the segment gets the full memory size as its padding,
                    // which equals the starting value and so never wins the strict comparison.
                    if (clippedSpaceSize < 0)//not unique or bigger than segment size
                    {
                        clippedSpaceSize =
                             (MFR4300Memory.FlexRayMemorySize);
                    }

                    // Best optimal is the buffer that wastes the least
                    // space in the segment.
                    if (clippedSpaceSize < optimalMemory)
                    {
                        optimalMemory = clippedSpaceSize;
                        bestOptimalBufferSize = bufferSize;
                    }
                }
            }

            return optimalMemory;
        }

        /// <summary>
        /// Numbers, in list order, the unnumbered buffers of one segment whose payload equals
        /// bufferSize, checking the limits after each one. Returns true when a limit was passed
        /// (after undoing that last step) or when no buffer matched. Returns false when every
        /// matching buffer fit. The other segment's count and size are only read, for the limit
        /// check.
        /// </summary>
        private static bool AssignAllBuffersWithSize(IBusCfgData busCfgData,
        IKMatrixData kMatrixData, IList<IObjectBase> buffersSegment, 
        uint lastStaticSlotId, int bufferSize, ref int usedBuffersInSegment, 
        ref int usedMemory, ref int segmentSize, int usedBuffersInSecondSegment, 
        int secondSegmentSize, ESupportedCCType CCType, bool DualChannelMode)
        {
            IBusCfgCCBufferRelations bufferRelations =
                busCfgData.Entities.CCBuffer.Relations;
            IBusCfgLPDURelations lpduRelation =
                busCfgData.Entities.LPDU.Relations;
            IDataAccessor<uint?> occupiedBufferNumberAccessor =
                busCfgData.Entities.CCBuffer.Data.BufferNumber;
            IDataAccessor<int?> slotIdAccessor =
                kMatrixData.Entities.LPDU.Data.SlotId;
            IDataAccessor<uint?> sizeOfBufferElementAccessor =
                busCfgData.Entities.CCBuffer.Data.PayloadLength;
            IDataAccessor<EBufferDirection?> bufferKindAccessor =
                busCfgData.Entities.CCBuffer.Data.BufferDirection;

            bool allBufferAssigned = true;
            int currentBufferSize;

            //assign unassigned buffers of the given size
            foreach (IObjectBase buffer in buffersSegment)
            {
                uint? bufferNumberAssigned =
                    occupiedBufferNumberAccessor.GetValue(buffer);

                if (bufferNumberAssigned == null)
                {
                    currentBufferSize = Convert.ToInt32(
                        sizeOfBufferElementAccessor.GetValue(buffer), formatProvider);
                    if (currentBufferSize == bufferSize)
                    {
                        IObjectBase busCfgLPDU =
                        bufferRelations.IsParentOfBusCfgLPDU.Children(buffer).First();
                        IObjectBase kMatrixLPDU =
                            lpduRelation.ECULPDURef.Children(busCfgLPDU).First();
                        uint bufferSlotId = Convert.ToUInt32(
                            slotIdAccessor.GetValue(kMatrixLPDU), formatProvider);
                        EBufferDirection bufferKind =
                            bufferKindAccessor.GetValue(buffer).Value;

                        // Send buffers, and buffers in slots after the static range, are numbered
                        // singly. A receive buffer in a static slot numbers every buffer of that
                        // slot in this segment's list, including buffers of other payloads.
                        if (bufferSlotId > lastStaticSlotId ||
                            bufferKind == EBufferDirection.Producer)
                        {
                            occupiedBufferNumberAccessor.SetValue(buffer,
                            Convert.ToUInt32(usedBuffersInSegment));

                            usedBuffersInSegment = usedBuffersInSegment + 1;

                            usedMemory += CalculateMemoryUsedByFrame(segmentSize);
                        }
                        else
                        {
                            AssignSameSlotIDBuffers(busCfgData, kMatrixData, ref buffersSegment,
                                bufferSlotId, ref usedBuffersInSegment, ref usedMemory, segmentSize);
                        }

                        // Despite its name, the variable holds the overload flag, so true here
                        // means the last addition did not fit.
                        allBufferAssigned = MemoryOverload(usedMemory, usedBuffersInSegment
                        + usedBuffersInSecondSegment, segmentSize, secondSegmentSize,
                        CCType, DualChannelMode);

                        //if everything overloads before using all buffers in the 
                        // set, then the latest writing is undone
                        if (allBufferAssigned)
                        {
                            if (bufferSlotId > lastStaticSlotId ||
                                bufferKind == EBufferDirection.Producer)
                            {
                                usedBuffersInSegment = usedBuffersInSegment - 1;

                                occupiedBufferNumberAccessor.SetValue(buffer,
                                null);
                            }
                            else
                            {
                                RemoveSameSlotIDBuffers(busCfgData, kMatrixData, ref buffersSegment,
                                    bufferSlotId, ref usedBuffersInSegment, ref usedMemory, segmentSize);
                            }

                            // Stops at the first overload, so no further buffer of this payload is
                            // tried.
                            break;
                        }
                    }
                }
            }

            return allBufferAssigned;
        }
    }
}
