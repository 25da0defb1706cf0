// Stand-in for the game engine: a text file shipped with the game.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }
}
