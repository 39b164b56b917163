// Stand-in for Unity's UnityEngine.Networking download handlers (buffer, file, texture), written for this game's scripts.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        protected byte[] bytes;
        // Called off the loop thread with the whole body.
        internal virtual void Receive(byte[] data) => bytes = data;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Receive(byte[] data)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, data);
        }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        // Made on first use, on the loop thread.
        public Texture2D texture
        {
            get
            {
                if (tex is null && bytes != null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
}
