// Stands in for CPNP sharing: a share view prints, takes the application's focus while open, then completes closed.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public enum eShareOptions { TWITTER, WHATSAPP }

    public interface IShareView
    {
        string Kind { get; }
        string Text { get; set; }
    }

    public abstract class ShareComposer : IShareView
    {
        public abstract string Kind { get; }
        public string Text { get; set; }
        public string URL { get; set; }

        /// <summary>
        /// Both bodies are empty, so nothing is attached, unlike the plugin, whose composers add
        /// the image or a screenshot to the post.
        /// </summary>
        public void AttachImage(Texture2D _texture) { }
        public void AttachScreenShot() { }
    }

    public class FBShareComposer : ShareComposer { public override string Kind { get { return "Facebook"; } } }

    public class TwitterShareComposer : ShareComposer { public override string Kind { get { return "Twitter"; } } }

    public class ShareSheet : ShareComposer
    {
        public override string Kind { get { return "Share"; } }
        public eShareOptions[] ExcludedShareOptions { get; set; }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        public bool IsFBShareServiceAvailable() { return true; }
        public bool IsTwitterShareServiceAvailable() { return true; }

        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            ConsoleEngine.Print("Share sheet: " + _shareView.Kind + " \"" + _shareView.Text + "\"");
            ConsoleEngine.SetFocus(false);
            ConsoleEngine.SetFocus(true);
            if (_onCompletion != null) _onCompletion(eShareResult.CLOSED);
        }
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }
}
