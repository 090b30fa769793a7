using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// This class is intended to have it's Send method called
    /// by a user, and thus cause an input function to be called
    /// if it is assigned.
    /// It has no output so nobody will subscribe to any event it makes.
    /// The property InputValid can be used by the user to know if it is
    /// valid to call send.
    /// </summary>
    public class SendOnlyAssignerControl : AssignerControl
    {
        /// <summary>
        /// property InputValid can be used 
        /// by the user to know if it is valid to call send.
        /// </summary>
        public bool InputValid { get; private set; }

        public SendOnlyAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }
        public SendOnlyAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index = 0)
            : this(new ControlId(name, regularity, regular, index))
        { }

        /// <summary>
        /// Does nothing - No Implementation
        /// </summary>
        /// <param name="e"></param>
        public override void Display(ValueEventArgs e)
        {
        }

        /// <summary>
        /// Sets the InputValid flag
        /// </summary>
        /// <param name="e"></param>
        public override void Prepare(PrepareEventArgs e)
        {
            // Stays false until the first prepare.
            InputValid = e.InputValid == PRIRORA.NetworkTypes.InputValidity.Valid;
        }
    }

}
