using System.IO;
using System.Xml.Serialization;

namespace Solretor
{
    /// <summary>
    /// Keeps an object in Application.persistentDataPath/folderName/fileName: its type's name on the
    /// first line, then the object as XML.
    /// </summary>
    public static class SaveManager
    {
        public static void Save(object data, string fileName, string folderName)
        {
            string folder = Path.Combine(UnityEngine.Application.persistentDataPath, folderName);
            Directory.CreateDirectory(folder);
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, fileName)))
            {
                writer.WriteLine(data.GetType().AssemblyQualifiedName);
                new XmlSerializer(data.GetType()).Serialize(writer, data);
            }
        }

        public static object Load(string fileName, string folderName)
        {
            string path = Path.Combine(UnityEngine.Application.persistentDataPath, folderName, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(path))
            {
                System.Type type = System.Type.GetType(reader.ReadLine());
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
