using System;
using System.Collections.Generic;

namespace PRIRORA.AudioServer.Common.AudioUtils
{
    /// <summary>
    /// The channel layout of a path: one component per leg, e.g. Mono has one and Stereo two
    /// (left, then right). Formats are shared objects, so paths in the same format compare equal by
    /// reference.
    /// </summary>
    public class Format
    {
        public static Format Mono { get; } = new Format("Mono", 1);

        public static Format Stereo { get; } = new Format("Stereo", 2);

        public string Name { get; }

        public IReadOnlyList<FormatComponent> FormatComponents { get; }

        public int NumComponents => FormatComponents.Count;

        public Format(string name, int numComponents)
        {
            Name = name;
            var components = new List<FormatComponent>(numComponents);
            for (int componentIndex = 0; componentIndex < numComponents; componentIndex++)
            {
                components.Add(new FormatComponent(this, componentIndex));
            }

            FormatComponents = components;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// One leg of a format; Index counts from 0 in the order of the format's components.
    /// </summary>
    public class FormatComponent
    {
        public Format ParentFormat { get; }

        public int Index { get; }

        internal FormatComponent(Format parentFormat, int index)
        {
            ParentFormat = parentFormat;
            Index = index;
        }

        public override string ToString() => $"{ParentFormat} leg {Index}";
    }

    /// <summary>
    /// What changed about a format: only the number of components is tracked.
    /// </summary>
    public enum FormatChangeType
    {
        NumComponents
    }

    /// <summary>
    /// Something that carries a whole format, e.g. a path that is not one leg of a sibling pair.
    /// </summary>
    public interface IFormatAware
    {
        Format GetFormat();

        event Action<FormatChangeType> FormatChangedEvent;
    }

    /// <summary>
    /// Something that carries one component (leg) of a format, e.g. one path of a sibling pair.
    /// </summary>
    public interface IFormatComponentAware
    {
        FormatComponent GetFormatComponent();

        /// <summary>
        /// The leg within the parent format, from 0; the first path of a stereo pair is leg 0.
        /// </summary>
        int GetLegNumber();

        event Action FormatComponentChangedEvent;
    }
}
