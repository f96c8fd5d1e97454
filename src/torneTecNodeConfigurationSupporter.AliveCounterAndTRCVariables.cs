/*
 * Sets up the per-port configuration flags of a bus configuration: alive-counter fields and the
 * TRC variable options, meaning whether each option is on and whether it may be edited. Every step
 * follows the port's relations to its signal instances, frames, signals and ECU in busCfgData, and
 * from there into kMatrixData. A value is written with SetValue and its editability with
 * SetSettable, so each option is described by both calls. Frames for which IsFrameUsedForXCP holds
 * are handled first and end each TRC method early with their options switched off and locked.
 */
using System;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Exceptions;
using torneTec.FlexRayMM.FlexRayConfigurationManager.Interfaces;

namespace torneTec.FlexRayMM.FlexRayConfigurationManager
{
    internal partial class torneTecNodeConfigurationSupporter : IdSPACENodeConfigurationSupporterExtended
	{
		#region SetHILPortInitialConfigurationParameters

		/// <summary>
		/// Sets the Alive Counter init settings.
		/// </summary>
		/// <param name="HILPort">The HIL port represents by a IObjectBase object.</param>
		/// <param name="isUsedAsAliveCounter">if set to <c>true</c> [is used as alive counter].</param>
		private void AliveCounterInitialValue(IObjectBase HILPort, bool isUsedAsAliveCounter)
		{
			var busCfgOutPortData = busCfgData.Entities.OutPort.Data;
			var busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
			var busCfgSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
			var kMatrixSignalInstanceRelations = kMatrixData.Entities.SignalInstance.Relations;

			// Only output ports are handled; for any other port kind the method changes nothing.
			if (busCfgData.Entities.OutPort.CanHandleEntity(HILPort))
			{
				if (isUsedAsAliveCounter)
				{
					// Switches off Simulink block generation on every output port that shares a
					// signal instance with this port, and leaves those ports free to switch it
					// back on.
					foreach (IObjectBase busCfgSignalInstance in busCfgOutPortRelations.IsParentOfBusCfgSignalInstance.Children(HILPort))
					{
						foreach (IObjectBase busCfgOutPort in busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance))
						{
							busCfgOutPortData.SLBlockGeneration.SetSettable(busCfgOutPort, true);
							busCfgOutPortData.SLBlockGeneration.SetValue(busCfgOutPort, false);
						}
					}

					// The alive counter fields become editable and start at 0, with stop 1 and
					// increment 1, so a new alive counter toggles between 0 and 1.
					busCfgOutPortData.AliveCounterStart.SetSettable(HILPort, true);
					busCfgOutPortData.AliveCounterStop.SetSettable(HILPort, true);
					busCfgOutPortData.AliveCounterIncrement.SetSettable(HILPort, true);
					busCfgOutPortData.AliveCounterStart.SetValue(HILPort, 0);
					busCfgOutPortData.AliveCounterStop.SetValue(HILPort, 1);
					busCfgOutPortData.AliveCounterIncrement.SetValue(HILPort, 1);
					
					// The signal variable is forced on and locked, so the user can't remove it
					// while the port is an alive counter; the alive-counter variables are on but
					// may be edited.
					busCfgOutPortData.GenerateTRCSignalVariable.SetSettable(HILPort, false);
					busCfgOutPortData.GenerateTRCSignalVariable.SetValue(HILPort, true);

					busCfgOutPortData.GenerateTRCSignalAliveCounterVariables.SetSettable(HILPort, true);
					busCfgOutPortData.GenerateTRCSignalAliveCounterVariables.SetValue(HILPort, true);
				}
				else
				{
					// Outport is attached to a SignalInstance which is attached to "Alive Counter Signal" 
					foreach (IObjectBase busCfgSignalInstance in busCfgOutPortRelations.IsParentOfBusCfgSignalInstance.Children(HILPort))
					{
						// First() assumes each signal instance has an ECU signal and that this
						// signal has a related matrix entity; an empty relation would stop the
						// loop there.
						IObjectBase busCfgSignal = busCfgSignalInstanceRelations.ECUSignalInstanceRef.Children(busCfgSignalInstance).First();
						IObjectBase kMatrixSignal = kMatrixSignalInstanceRelations.IsChildOfKMatrixFrame.Children(busCfgSignal).First();
						// Every output port on the same signal instance gets its initial
						// parameters again from the matrix signal.
						foreach (IObjectBase busCfgOutPort in busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(busCfgSignalInstance))
						{
							SetInitialHILPortParameters(kMatrixSignal, busCfgOutPort);
						}
					}

					// The alive counter fields are locked and cleared to null, so a port that is
					// no longer an alive counter keeps no stale start, stop or increment.
					busCfgOutPortData.AliveCounterStart.SetSettable(HILPort, false);
					busCfgOutPortData.AliveCounterStop.SetSettable(HILPort, false);
					busCfgOutPortData.AliveCounterIncrement.SetSettable(HILPort, false);

					busCfgOutPortData.AliveCounterStart.SetValue(HILPort, null);
					busCfgOutPortData.AliveCounterStop.SetValue(HILPort, null);
					busCfgOutPortData.AliveCounterIncrement.SetValue(HILPort, null);

					// The signal variable becomes editable again and starts off; only the value of
					// the alive-counter variables is reset, and their editability is left as it
					// was.
					busCfgOutPortData.GenerateTRCSignalVariable.SetSettable(HILPort, true);
					busCfgOutPortData.GenerateTRCSignalVariable.SetValue(HILPort, false);
					busCfgOutPortData.GenerateTRCSignalAliveCounterVariables.SetValue(HILPort, false);
				}
			}
		}

		#endregion SetHILPortInitialConfigurationParameters

		#region ConfigureTRCVariable
        
        /// <summary>
        /// Sets the TRC variable options of one port from its frame and, for output ports, from the
        /// matrix coding of its signal. hilSignal may be null; then the signal validity step is
        /// skipped. Outside the XCP case the method only turns options on or makes them editable,
        /// so any option not touched here keeps its earlier state.
        /// </summary>
        private void ConfigureTRCVariablesProperty(IObjectBase hilPort, IObjectBase hilFrame, IObjectBase hilSignal)
		{
		    var busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
		    var busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;
		    var busCfgInPort = busCfgData.Entities.InPort;
		    var busCfgInPortData = busCfgData.Entities.InPort.Data;
		    var busCfgOutPortData = busCfgData.Entities.OutPort.Data;
		    var busCfgFrameData = busCfgData.Entities.Frame.Data;
            var busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
		    var kMatrixSignalRelations = kMatrixData.Entities.Signal.Relations;
            var kMatrixCodingData = kMatrixData.Entities.Coding.Data;

			// TRC variables will not be generated for XCP frames
			var ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(hilFrame).First();
			// For an XCP frame, the receive options of an input port, or the transmit options of
			// any other port, are switched off and locked. For the signal value option of a
			// non-input port only editability is removed, and its value stays as it was.
			if (IsFrameUsedForXCP(ecuFrame))
			{
				if (busCfgInPort.CanHandleEntity(hilPort))
				{
					// Set PDU ReceiveStatus variables
					busCfgInPortData.GenerateTRCPDUReceiveStatusVariables.SetValue(hilPort, false);
					busCfgInPortData.GenerateTRCPDUReceiveStatusVariables.SetSettable(hilPort, false);
					
					// Set Signal ReceiveStatus variables
					busCfgInPortData.GenerateTRCSignalStatusVariables.SetValue(hilPort, false);
					busCfgInPortData.GenerateTRCSignalStatusVariables.SetSettable(hilPort, false);
				}
				else
				{
					busCfgOutPortData.GenerateTRCPDUTXControlVariables.SetValue(hilPort, false);
					busCfgOutPortData.GenerateTRCPDUTXControlVariables.SetSettable(hilPort, false);
					busCfgOutPortData.GenerateTRCSignalValueVariables.SetSettable(hilPort, false);
				}

                // Set PDU Raw-Data variables
                busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetValue(hilPort, false);
                // Raw-data options are locked for both port kinds before the early return, so none
                // of the later steps reach an XCP port.
                busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetSettable(hilPort, false);

                // Frame Data variables are not generated at all
				return;
			}

            // Set PDU Raw-Data variables
            if (busCfgInPort.CanHandleEntity(hilPort))
            {
                // Input ports follow the frame's receive raw-data flag; every other port follows
                // the transmit flag. When the flag is set, the option is offered to the user but
                // starts off.
                var rawdata = busCfgFrameData.RXRawDataSLGeneration.GetValue(hilFrame);
                if (rawdata.Value)
                {
                    busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetSettable(hilPort, true);
                    busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetValue(hilPort, false);
                }
            }
            else
            {
                var rawdata = busCfgFrameData.TXRawDataSLGeneration.GetValue(hilFrame);
                if (rawdata.Value)
                {
                    busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetSettable(hilPort, true);
                    busCfgAbstractPortData.GenerateTRCPDURawDataVariables.SetValue(hilPort, false);
                }
            }

            // Set PDU CRC variables
		    var crcId = busCfgFrameData.RXCRCAlgorithmId.GetValue(hilFrame);
            // Receive and transmit CRC ids are each paired with the matching port kind. For
            // example, an output port whose frame has only a receive CRC id gets no CRC option
            // here.
            if ((crcId != null && busCfgInPort.CanHandleEntity(hilPort)) || (busCfgFrameData.TXCRCAlgorithmId.GetValue(hilFrame) != null && busCfgData.Entities.OutPort.CanHandleEntity(hilPort)))
            {
                busCfgAbstractPortData.GenerateTRCPDUCRCVariables.SetSettable(hilPort, true);
                busCfgAbstractPortData.GenerateTRCPDUCRCVariables.SetValue(hilPort, false);
            }

            // Set PDU UpdateBit variables
            if (HasPDUAnUpdateBit(hilFrame))
            {
                // Only editability is granted for the update bit; its current value is left
                // unchanged.
                busCfgAbstractPortData.GenerateTRCPDUUpdateBitVariables.SetSettable(hilPort, true);
            }

            if (hilSignal != null && busCfgData.Entities.OutPort.CanHandleEntity(hilPort))
            {
                // Reaches the coding through the first ECU signal and its first coding. The
                // validity option may be edited exactly when that coding's InvalidValueCorrectness
                // is true.
                var kMatrixSignal = busCfgSignalRelations.ECUSignalRef.Children(hilSignal).First();
                var kMatrixCoding = kMatrixSignalRelations.IsParentOfKMatrixCoding.Children(kMatrixSignal).First();
                busCfgOutPortData.GenerateTRCSignalValidityVariables.SetSettable(hilPort, kMatrixCodingData.InvalidValueCorrectness.GetValue(kMatrixCoding).Value);
            }

			// Failsafe-Handling 
            if(busCfgAbstractPortData.IsMonitored.GetValue(hilPort).Value == true)
            {
                // Monitored ports always get signal value variables, switched on and left
                // editable.
                busCfgAbstractPortData.GenerateTRCSignalValueVariables.SetValue(hilPort, true);
                busCfgAbstractPortData.GenerateTRCSignalValueVariables.SetSettable(hilPort, true);
            }
        }

		/// <summary>
		/// Sets the signal and frame TRC variables of the port with the given id, by Mode. Modes 0
		/// and 3 decide from the port's own monitoring flag. Any other mode first copies the
		/// setting from a sibling port of the same signal on the same ECU. It throws
		/// EntityDoesNotExistException when the id is unknown.
		/// </summary>
		private void ConfigureTRCVariableProperty(string portId, uint Mode)
		{
			var busCfgFrameRelations = busCfgData.Entities.Frame.Relations;
			var busCfgAbstractPortData = busCfgData.Entities.AbstractPort.Data;
			var busCfgAbstractPortRelations = busCfgData.Entities.AbstractPort.Relations;
			var busCfgInPortData = busCfgData.Entities.InPort.Data;
			var busCfgOutPortData = busCfgData.Entities.OutPort.Data;
			var busCfgFrameData = busCfgData.Entities.Frame.Data;
		    var busCfgSignalRelations = busCfgData.Entities.Signal.Relations;
            var busCfgSignalInstanceRelations = busCfgData.Entities.SignalInstance.Relations;
            var busCfgOutPortRelations = busCfgData.Entities.OutPort.Relations;
            var busCfgInportRelations = busCfgData.Entities.InPort.Relations;

			if (!busCfgData.Entities.AbstractPort.ContainsEntity(portId))
				throw new EntityDoesNotExistException(portId);

			IObjectBase hilPort = busCfgData.Entities.AbstractPort.GetEntity(portId);
			// Only the first frame of the port is considered.
			IObjectBase busCfgFrame = busCfgAbstractPortRelations.IsParentOfBusCfgFrame.Children(hilPort).First();

			// Check if frame is used for XCP
			var ecuFrame = busCfgFrameRelations.ECUFrameRef.Children(busCfgFrame).First();
			// Ports on XCP frames never get TRC signal or frame variables, and the user can't
			// enable them.
			if (IsFrameUsedForXCP(ecuFrame))
			{
				busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, false);
				busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, false);

				busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, false);
				busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, false);
				return;
			}
            
			// A monitored port gets the signal variable on and the frame variable off, both
			// editable. An unmonitored port gets both off and editable.
			if (Mode == 0u || Mode == 3u)
			{
				var signalMonitored = busCfgAbstractPortData.IsMonitored.GetValue(hilPort);
				if ((bool) signalMonitored)
				{
					busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, true);
					busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, true);

					busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, false);
					busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);

					if (Mode == 3u)
					{
						// This is the same relation and port as busCfgFrame above, so mode 3 looks
						// at the port's first frame again. Its receive raw-data flag turns the
						// frame variable on.
						var monitoredFrame = busCfgAbstractPortRelations.IsParentOfBusCfgFrame.Children(hilPort).First();
						var rawdata = busCfgFrameData.RXRawDataSLGeneration.GetValue(monitoredFrame);
						if ((bool) rawdata)
						{
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, true);
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);
						}
					}
				}
				else
				{
					busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, false);
					busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);

					busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, false);
					busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, true);
				}
			}
			else
			{
				bool idFound = false;
				// The port's first signal instance leads to its signal. From there the loop walks
				// every instance of that signal, including the port's own.
				var busCfgSignalInstance = busCfgAbstractPortRelations.IsParentOfBusCfgSignalInstance.Children(hilPort).First();
				var busCfgSignal = busCfgSignalRelations.IsParentOfBusCfgSignalInstance.Children(busCfgSignalInstance).First();

                // Outport is attached to a SignalInstance which is attached to Signal, Look for the GenerateTRCSignalVariable Flag of Receivers to copy for appropriate configuration of Sender Signal also
				foreach (IObjectBase tempSignalInstance in busCfgSignalRelations.IsParentOfBusCfgSignalInstance.Children(busCfgSignal))
				{
					// Output ports compare only with output-port neighbours and input ports only
					// with input-port neighbours. The continue keeps an output port out of the
					// input loop below.
					if (busCfgData.Entities.OutPort.CanHandleEntity(hilPort))
					{
						foreach (IObjectBase bcsiNeighobour in busCfgSignalInstanceRelations.IsChildOfBusCfgOutPort.Children(tempSignalInstance))
						{
							// A neighbour qualifies when it is another port whose first ECU equals
							// this port's first ECU by ==; its value and editability are copied
							// over.
							if (bcsiNeighobour.Equals(hilPort) == false && busCfgOutPortRelations.ECURef.Children(bcsiNeighobour).First() == busCfgAbstractPortRelations.ECURef.Children(hilPort).First())
							{
								busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, busCfgOutPortData.GenerateTRCSignalVariable.GetValue(bcsiNeighobour));
								busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, busCfgOutPortData.GenerateTRCSignalVariable.IsSettable(bcsiNeighobour));
								idFound = true;
								// The break ends only the search within one signal instance. The
								// outer loop goes on, so when several instances hold a match, the
								// last one wins. For example, matches in instances B and C leave
								// C's setting on the port.
								break;
							}
						}

						continue;
					}
                    
					foreach (IObjectBase bcsiNeighobour in busCfgSignalInstanceRelations.IsChildOfBusCfgInPort.Children(tempSignalInstance))
					{
						if (bcsiNeighobour.Equals(hilPort) == false && busCfgInportRelations.ECURef.Children(bcsiNeighobour).First() == busCfgAbstractPortRelations.ECURef.Children(hilPort).First())
						{
							busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, busCfgInPortData.GenerateTRCSignalVariable.GetValue(bcsiNeighobour));
							busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, busCfgInPortData.GenerateTRCSignalVariable.IsSettable(bcsiNeighobour));
							idFound = true;
							break;
						}
					}
				}

				// Without a matching sibling the method falls back on the port's own monitoring
				// flag.
				if (!idFound)
				{
					// Process only the ports which are monitored, other are skipped for trc generation
					if (busCfgAbstractPortData.IsMonitored.GetValue(hilPort).Value)
					{
						busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, true);
						busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, true);

						var busCfgFrameForFrameVariable = busCfgAbstractPortRelations.IsParentOfBusCfgFrame.Children(hilPort).First();
						// A monitored port whose frame has no signal instances gets the frame
						// variable on, since no signal variable would cover that frame's data.
						// Otherwise the frame variable starts off but stays editable.
						if (busCfgFrameRelations.IsParentOfBusCfgSignalInstance.Children(busCfgFrameForFrameVariable).Any() == false)
						{
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, true);
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);
						}
						else{
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, false);
							busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);
						}
					}
					else
					{
						// Unmonitored ports get both variables off, but the user may still enable
						// them.
						busCfgAbstractPortData.GenerateTRCFrameVariable.SetValue(hilPort, false);
						busCfgAbstractPortData.GenerateTRCFrameVariable.SetSettable(hilPort, true);
						busCfgAbstractPortData.GenerateTRCSignalVariable.SetValue(hilPort, false);
						busCfgAbstractPortData.GenerateTRCSignalVariable.SetSettable(hilPort, true);
					}
				}
			}
		}
		#endregion ConfigureTRCVariable
    }
}
