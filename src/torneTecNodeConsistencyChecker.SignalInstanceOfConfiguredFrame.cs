/*
 * Decides whether a signal instance is sent by a given ECU on a given channel by following
 * K-matrix relations from its out ports, comparing ids read through IdAccessor.
 */
namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    using TorneTec.Hbc.Data;
    using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
    using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;
    using System.Linq;

    internal partial class torneTecNodeConsistencyChecker : IdSPACENodeConsistencyChecker
    {
        /// <summary>
        /// Returns false for a null instance or one without out ports; otherwise true once any out
        /// port matches both ids.
        /// </summary>
        private bool IsSignalInstanceOfConfiguredFrame(IObjectBase ecuSignalInstance, string txEcuId, string txChannelId)
        {
            bool Result = false;
            IKMatrixSignalInstanceRelations signalInstanceRelations = this.kMatrixData.Entities.SignalInstance.Relations;
            IKMatrixOutPortRelations outPortRelations = this.kMatrixData.Entities.OutPort.Relations;
            if (ecuSignalInstance != null &&
                signalInstanceRelations.IsChildOfKMatrixOutPort.Children(ecuSignalInstance).Any())
            {
                foreach (var ecuSignalInstanceOutPort in signalInstanceRelations.IsChildOfKMatrixOutPort.Children(ecuSignalInstance))
                {
                    // Only the first ECU related to the out port is compared; an out port without
                    // one is skipped.
                    var curEcu = outPortRelations.IsChildOfKMatrixECU.Children(ecuSignalInstanceOutPort).FirstOrDefault();
                    if (curEcu != null && IdAccessor.GetValue(curEcu) == txEcuId)
                    {
                        // The channel is read only after the ECU id matches, and == compares the
                        // id strings ordinally.
                        var curChannel = outPortRelations.IsChildOfKMatrixChannel.Children(ecuSignalInstanceOutPort).FirstOrDefault();
                        if (curChannel != null && IdAccessor.GetValue(curChannel) == txChannelId)
                        {
                            Result = true;
                            // One matching out port suffices, so the loop stops here.
                            break;
                        }
                    }
                }

            }
            return Result;
        }
    }
}
