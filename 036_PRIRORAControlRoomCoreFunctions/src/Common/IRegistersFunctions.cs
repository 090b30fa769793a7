using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Implemented by types that collect functions as they are built.
    /// </summary>
    public interface IRegistersFunctions
    {
        void RegisterFunction(GenericFunction genericFunction);
    }

    public interface IRegistersFunctionsById
    {
        void RegisterFunctionById(FunctionId functionId);
    }

    /// <summary>
    /// Collects both local functions and functions it reaches by id.
    /// </summary>
    public interface IRegistersLocalOrRemoteFunctions : IRegistersFunctions, IRegistersFunctionsById
    {
    }
}
