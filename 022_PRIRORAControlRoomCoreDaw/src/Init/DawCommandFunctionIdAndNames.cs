/*
 * Pairs one command's FunctionId with its display name and short label. The public constructor
 * builds the id from a bare function name, with Private regularity and zero for both numeric
 * arguments. It fills an omitted short label with the upper-cased display name.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.Init
{
    internal class DawCommandFunctionIdAndNames
    {
        private static FunctionId MakePlaceholderFunctionId(string functionName)
            => new FunctionId(functionName, AssignerRegularity.Private, 0, 0);

        /// <summary>
        /// shortLabel is substituted before the private constructor runs. A null displayName with
        /// no label would throw in ToUpperInvariant.
        /// </summary>
        public DawCommandFunctionIdAndNames(string functionName, string displayName, string shortLabel = null)
            : this(MakePlaceholderFunctionId(functionName), displayName, shortLabel ?? displayName.ToUpperInvariant())
        {
        }

        private DawCommandFunctionIdAndNames(FunctionId functionId, string displayName, string shortLabel)
        {
            FunctionId = functionId;
            Names = new DawCommandNames(displayName, shortLabel);
        }

        public FunctionId FunctionId { get; }
        public DawCommandNames Names { get; }
    }

    public class DawCommandNames
    {
        public DawCommandNames(string displayName, string shortLabel)
        {
            DisplayName = displayName;
            // ShortLabel is never null; callers that pass null directly get an empty string.
            ShortLabel = shortLabel ?? string.Empty;
        }

        public string DisplayName { get; }
        public string ShortLabel { get; }
    }
}
