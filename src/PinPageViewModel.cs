using System;
using System.Threading.Tasks;
using dalnefen.Toolkit14;
using Windows.Media.Casting;

namespace WhisperUI
{
    /// <summary>
    /// 锁定页面的视图模型
    /// </summary>
    public class PinPageViewModel : ViewModelBase
    {
        private string lastext;

        /// <summary>
        /// 初始化 <see cref="PinPageViewModel"/> 类的新实例。
        /// </summary>
        /// <param name="customEvent">事件。</param>
        /// <param name="webView2Hub">WebViewHub2 的新实例。.</param>
        public PinPageViewModel(
            ICustomEvent customEvent,
            IWebView2Hub webView2Hub)
        {
            this.UseLocalDispather = true;
            this.CustomEvent = customEvent;
            this.webView2Hub = webView2Hub;
        }

        /// <summary>
        /// 获取事件
        /// </summary>
        public ICustomEvent CustomEvent { get; }

        /// <summary>
        /// 获取/设置 回调
        /// </summary>
        public Action Callback { get; set; }

        /// <summary>
        /// 网页视图数据
        /// </summary>
        private readonly IWebView2Hub webView2Hub;

        /// <summary>
        /// 获取网页视图数据
        /// </summary>
        public IWebView2Hub WebView2Hub
        {
            get => this.webView2Hub;
        }

        /// <inheritdoc/>
        public override async Task LoadAsync()
        {
            CustomEvent.StartOp("PinPageViewModel_LoadAsync");
        }
    }
}
