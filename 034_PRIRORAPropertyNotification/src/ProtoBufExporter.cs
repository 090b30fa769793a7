using ProtoBuf;
using System;
using System.IO;

using PRIRORA.UtilsLib;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// Base class for generating proto files from cs files:
    /// </summary>
    internal abstract class ProtoBufExporter
    {
        /// <summary>
        /// Written once by GenerateProtoFile; the identical line produced by protobuf-net is
        /// stripped in GenerateProtoString so it does not appear twice.
        /// </summary>
        protected const string SyntaxDeclaration = "syntax = \"proto2\";";

        private string m_filename;
        private string[] m_packageDeclarations;
        
        /// <summary>
        /// m_customStringReplacers allow you to modify a .proto file after it's been generated, in order to provide C++ hints etc
        /// that might be useful
        /// </summary>
        private StringReplacer[] m_customStringReplacers;

        protected abstract string GetProto();

        /// <summary>
        /// Both arrays are asserted non-null, and an empty array is allowed and just skips that
        /// step.
        /// </summary>
        public ProtoBufExporter(string filename, string[] packageDeclarations, StringReplacer[] customStringReplacers)
        {
            PriroraAssert.Assert(packageDeclarations != null);
            PriroraAssert.Assert(customStringReplacers != null);
            m_filename = filename;
            m_packageDeclarations = packageDeclarations;
            m_customStringReplacers = customStringReplacers;
        }

        public void GenerateProtoFile()
        {
            Console.Write("Writing proto to {0}", m_filename);

            // The file is overwritten, not appended. Line endings are always CRLF whatever the
            // platform.
            using (StreamWriter sw = new StreamWriter(m_filename))
            {
                // Syntax declaration is required for protoc v3
                sw.Write(SyntaxDeclaration);
                sw.Write("\r\n");

                // Package declarations are required for protoc v3
                foreach (var pkg in m_packageDeclarations)
                {
                    sw.Write(pkg);
                    sw.Write("\r\n");
                }
                sw.Write("\r\n");

                // Generate the protobuf string
                string proto = GenerateProtoString();

                // Write out...
                sw.Write(proto);
                sw.Close();
            }
        }

        public string GenerateProtoString()
        {
            string proto = GetProto();
            // Only strips the header when it is followed by exactly two CRLFs, so output with LF
            // line endings keeps its own syntax line.
            proto = proto.Replace("syntax = \"proto2\";\r\n\r\n", "");

            // Custom string transformation
            if (m_customStringReplacers != null)
            {
                // Replacers run in array order, each one receiving the previous one's output.
                foreach (StringReplacer rep in m_customStringReplacers)
                {
                    proto = rep(proto);
                }
            }

            return proto;
        }

        /// <summary>
        /// Use this to provide a custom string modifier where you need to modify the server generated .proto cs further.
        /// Example: if you want to change enum types.
        /// </summary>
        internal delegate string StringReplacer(string inputString);
    }

}
