/*
 * Loads and saves a T as XML through XmlSerializer, opening the file only for the length of each
 * call and building a new serializer for T each time.
 */
using System.IO;
using System.Xml.Serialization;

namespace Zallavo.MCD.Common
{
    /// <summary>
    /// XML文件的读写
    /// </summary>
    public static class SerializeXml<T>
    {
        /// <summary>
        /// 从XML文件读取实例
        /// </summary>
        /// <param name="file">文件路径</param>
        public static T ReadXML(string file)
        {
            // FileMode.Open throws if the file does not exist.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// 把实例写入XML文件
        /// </summary>
        /// <param name="obj">实例</param>
        /// <param name="file">文件路径</param>
        public static void WriteXML(T obj, string file)
        {
            // FileMode.Create replaces any existing file's contents.
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }
    }
}
