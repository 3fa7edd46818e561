/*
 * Stores an object as a file: Save writes it as JSON in UTF-8 bytes, encrypted when a service is
 * passed, and Load undoes those steps in reverse order, so a file reads back only with the same
 * encryption and converters it was written with.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// Writes and reads an object as JSON, encrypted when an EncryptionService is given.
    /// </summary>
    public static class SaveHelper
    {
        public static void Save<T>(T obj, string path, EncryptionService encryption, params JsonConverter[] converters)
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj, converters));
            if (encryption != null)
            {
                data = encryption.Encrypt(data);
            }
            // Makes any missing folders on the path so the write can succeed; existing ones are
            // left as they are.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        public static T Load<T>(string path, EncryptionService encryption, params JsonConverter[] converters)
        {
            var data = File.ReadAllBytes(path);
            if (encryption != null)
            {
                data = encryption.Decrypt(data);
            }
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data), converters);
        }
    }
}
