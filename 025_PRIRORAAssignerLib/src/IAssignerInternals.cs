/*
 * Assigner members for finding a function locally, either by id or by name, regularity, regular
 * and index, for counting controls and functions, for the latency mode and for registering
 * functions.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public interface IAssignerInternals
    {
        AssignableFunction FindFunctionLocally(FunctionId functionId);
        AssignableFunction FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex);
        int GetControlDictionarySize();
        int GetFunctionDictionarySize();
        void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);
        AssignerLatencyMode GetAssignerLatencyMode();
        void RegisterFunction(AssignableFunction assignableFunction);  // Can be used to register dynamic functions
    }
}
