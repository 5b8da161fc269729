// Stand-in for the host's Torrimex.Navsuite.SerializationUtility: XML (de)serialization of objects to files.
using System.IO;
using System.Xml.Serialization;

namespace Torrimex.Navsuite.SerializationUtility
{
  public static class SerializationUtility
  {
    // Returns default(T) when the file does not exist.
    public static T XmlFile2Obj<T>(string path)
    {
      if (!File.Exists(path))
      {
        return default(T);
      }
      using (FileStream stream = File.OpenRead(path))
      {
        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
      }
    }

    public static void Obj2XmlFile(object obj, string path)
    {
      using (FileStream stream = File.Create(path))
      {
        new XmlSerializer(obj.GetType()).Serialize(stream, obj);
      }
    }
  }
}
