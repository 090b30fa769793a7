/*
 * Holds one shared FunctionId whose regularity is NotSet and whose regular and index are zero.
 */
namespace PRIRORA.AssignerLib
{
    using NetworkTypes;

    public static class CommonFunctionIds
    {
        public static readonly FunctionId NoFunctionId = new FunctionId("No Function", AssignerRegularity.NotSet, 0, 0);
    }
}
