/*
 * Contract for showing a message, given as MsgEventArgs, to the user.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public interface IUserMessageDisplay
    {
        void DisplayUserMessage(MsgEventArgs m);
    }
}
