/*
 * Assigner control that receives LED values for one HuiFunctionType, keeps the latest LED state
 * and raises LedStateChanged when that state changes; Send does nothing, so it never outputs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    internal class HuiFunctionLedStateAssignerControl : AssignerControl
    //========================================================
    {
        public event EventHandler LedStateChanged;

        public HuiFunctionLedStateAssignerControl(ControlId id, HuiFunctionType funcType) : base(id)
        {
            FuncType = funcType;
        }

        public LedStatus CurrentLedState { get; private set; }
        public HuiFunctionType FuncType { get; }

        public override void Display(ValueEventArgs e)
        {
            LedValueEventArgs ledMsg = e as LedValueEventArgs;
            if (ledMsg != null)
            {
                // A repeat of the same state raises no event, and values that are not LED values
                // are ignored.
                if (CurrentLedState != ledMsg.LedStatus)
                {
                    CurrentLedState = ledMsg.LedStatus;
                    LedStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Resets to the enum's zero value without raising LedStateChanged.
            CurrentLedState = default(LedStatus);
        }

        public override void Send(ValueEventArgs e)
        {}
    }
}
