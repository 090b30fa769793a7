using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;



namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Serializing and deserializing objects to files.
    /// </summary>
    /// <typeparam name="T">Type of the object to serialize.</typeparam>
    [Serializable]
    [ DataContract ]
    public class FileSerializableObject< T > where T: class
    {
        /// <summary>
        /// Buffer size to use while writing.
        /// </summary>
        private const int WriteBufferLen = 16384;

        /// <summary>
        /// Serializes the object into a file using the binary formatter.
        /// </summary>
        /// <param name="data">The object.</param>
        /// <param name="fullFilePath">The filepath for storing the object.</param>
        public static void SerializeViaBinaryFormatter( T data, string fullFilePath )
        {
            // Missing parent folders are created first because FileMode.Create does not create
            // directories.
            CreateFolderPath( fullFilePath );

            // FileMode.Create truncates an existing file. FileShare.None blocks other opens while
            // writing.
            using( FileStream fs = new FileStream( fullFilePath, FileMode.Create, FileAccess.Write, FileShare.None, WriteBufferLen, FileOptions.None ) )
            {
                new BinaryFormatter().Serialize( fs, data );
                // Flush(true) also flushes the operating system buffers to disk before the stream
                // closes.
                fs.Flush( true );
            }
        }

        /// <summary>
        /// Deserializes the object from a file using the binary formatter.
        /// </summary>
        /// <param name="fullFilePath">The file of the serialized object.</param>
        /// <param name="serializationBinder">SerializationBinder that can be used to deploy new code.</param>
        public static T DeserializeViaBinaryFormatter( string fullFilePath , SerializationBinder serializationBinder = null )
        {
            // Other readers may open the file at the same time, but writers may not.
            using( FileStream fs = new FileStream( fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                BinaryFormatter bf = new BinaryFormatter();
                if ( null != serializationBinder )
                {
                    // The default binder is replaced only when one is supplied.
                    bf.Binder = serializationBinder;
                }
                return (T)bf.Deserialize( fs );
            }
        }

        /// <summary>
        /// Serializes the object into a file using the XmlSerializer.
        /// </summary>
        /// <param name="data">The object.</param>
        /// <param name="fullFilePath">The filepath for storing the object.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static void SerializeViaXmlSerializer( T data, string fullFilePath, Type[] extraTypes = null )
        {
            CreateFolderPath( fullFilePath );

            // Overwrites any existing file and blocks other opens while writing.
            using( FileStream fs = new FileStream( fullFilePath, FileMode.Create, FileAccess.Write, FileShare.None, WriteBufferLen, FileOptions.None ) )
            {
                // The serializer is obtained from XmlSerializerManager for T plus extraTypes.
                XmlSerializerManager.GetXmlSerializer(typeof(T), extraTypes).Serialize(fs, data);

                fs.Flush( true );
            }
        }

        /// <summary>
        /// Serializes the object into a file using the DataContractSerializer.
        /// </summary>
        /// <param name="data">The object.</param>
        /// <param name="fullFilePath">The file path for storing the object.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static void SerializeViaDataContractSerializer( T data, string fullFilePath, Type[] extraTypes = null )
        {
            CreateFolderPath( fullFilePath );

            using( FileStream fs = new FileStream( fullFilePath, FileMode.Create, FileAccess.Write, FileShare.None, WriteBufferLen, FileOptions.None ) )
            {
                // Null extraTypes is replaced by an empty array.
                new DataContractSerializer( typeof( T ) , extraTypes ?? Array.Empty<Type>() ).WriteObject( fs, data );
                fs.Flush( true );
            }
        }

        /// <summary>
        /// Serializes the object to a stream using the XmlSerializer.
        /// </summary>
        /// <param name="data">The object.</param>
        /// <param name="s">The stream to serialize the object to.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static void SerializeToStreamViaXmlSerializer( T data, Stream s, Type[] extraTypes = null )
        {
            // The stream is neither flushed nor closed here. The caller owns it.
            XmlSerializerManager.GetXmlSerializer( typeof( T ) , extraTypes ).Serialize( s, data );
        }

        /// <summary>
        /// Deserializes the object from a file using the DataContractSerializer.
        /// </summary>
        /// <param name="fullFilePath">The filepath for storing the object.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static T DeserializeViaDataContractSerializer(string fullFilePath, Type[] extraTypes = null )
        {
            using ( FileStream fs = new FileStream( fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                DataContractSerializer serializer = new DataContractSerializer( typeof( T ) , extraTypes ?? Array.Empty<Type>() );

                var result = (T)serializer.ReadObject( fs );
                // Only the root object is checked. If it implements IXmlDeserializationCallback,
                // it is called after loading, with the serializer that read it.
                if ( result is IXmlDeserializationCallback deserCallback )
                {
                    deserCallback.OnXmlDeserialization( serializer );
                }

                return result;
            }
        }

        /// <summary>
        /// Deserializes the object from a file using the XmlSerializer
        /// </summary>
        /// <param name="fullFilePath">The filepath for storing the object.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static T DeserializeViaXmlSerializer(string fullFilePath, Type[] extraTypes = null )
        {
            using ( FileStream fs = new FileStream( fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                XmlSerializer serializer = XmlSerializerManager.GetXmlSerializer( typeof( T ) , extraTypes );

                var result = (T)serializer.Deserialize( fs );
                // Only the root object is checked. If it implements IXmlDeserializationCallback,
                // it is called after loading, with the serializer that read it.
                if ( result is IXmlDeserializationCallback deserCallback )
                {
                    deserCallback.OnXmlDeserialization( serializer );
                }

                return result;
            }
        }

        /// <summary>
        /// Deserializes the object from a stream using the XmlSerializer
        /// </summary>
        /// <param name="s">The stream to read the object from.</param>
        /// <param name="extraTypes">Array of classes that are derived from the object class.</param>
        public static T DeserializeFromStreamViaXmlSerializer( Stream s, Type[] extraTypes = null )
        {
            // The stream stays open. No IXmlDeserializationCallback is made here, unlike the
            // file-based overload.
            return (T)XmlSerializerManager.GetXmlSerializer( typeof( T ), extraTypes ).Deserialize( s );
        }

        /// <summary>
        /// Create the path for the object.
        /// </summary>
        /// <param name="fullFilePath">The filepath for storing the object.</param>
        private static void CreateFolderPath( string fullFilePath )
        {
            // create folder path is not already there.
            string filePath = Path.GetDirectoryName( fullFilePath );
            // A bare file name yields an empty directory name, meaning the current folder, so
            // nothing is created.
            if ( false == Directory.Exists( filePath ) && ( false == string.IsNullOrEmpty( filePath ) ) )
            {
                Directory.CreateDirectory( filePath );
            }
        }
    }
}
