using System;
using System.Windows;

namespace MessageBoxDemo.Components
{
    /// <summary>
    /// MessageBoxHelper 消息框助手类
    /// 提供静态方法快速显示不同类型的消息框（Info/Success/Warning/Error/Ask）
    /// 支持自定义按钮类型和回调处理
    /// </summary>
    public class MessageBoxHelper
    {
        /// <summary>
        /// 显示信息类型消息框
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="callback">用户操作回调函数（可选）</param>
        /// <param name="button">按钮类型（默认OKCancel）</param>
        public static void Info(string content, string caption, Action<MessageBoxResult> callback = null, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel)
        {
            // Info, Success, Warning, Error and Ask differ only in the MessageBoxType they pass.
            // Each defaults to OKCancel buttons, and none can set custom button text; callers
            // needing that must use Show directly.
            Show(content, caption, MessageBoxWindow.MessageBoxType.Info, button, callback);
        }

        /// <summary>
        /// 显示成功类型消息框
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="callback">用户操作回调函数（可选）</param>
        /// <param name="button">按钮类型（默认OKCancel）</param>
        public static void Success(string content, string caption, Action<MessageBoxResult> callback = null, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel)
        {
            // The argument order here is type, button, callback, which differs from the wrappers'
            // own callback, button order. Keep the mapping aligned if either signature changes.
            Show(content, caption, MessageBoxWindow.MessageBoxType.Success, button, callback);
        }

        /// <summary>
        /// 显示警告类型消息框
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="callback">用户操作回调函数（可选）</param>
        /// <param name="button">按钮类型（默认OKCancel）</param>
        public static void Warning(string content, string caption, Action<MessageBoxResult> callback = null, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel)
        {
            Show(content, caption, MessageBoxWindow.MessageBoxType.Warning, button, callback);
        }

        /// <summary>
        /// 显示错误类型消息框
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="callback">用户操作回调函数（可选）</param>
        /// <param name="button">按钮类型（默认OKCancel）</param>
        public static void Error(string content, string caption, Action<MessageBoxResult> callback = null, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel)
        {
            Show(content, caption, MessageBoxWindow.MessageBoxType.Error, button, callback);
        }

        /// <summary>
        /// 显示询问类型消息框
        /// </summary>
        /// <param name="content">消息内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="callback">用户操作回调函数（可选）</param>
        /// <param name="button">按钮类型（默认OKCancel）</param>
        public static void Ask(string content, string caption, Action<MessageBoxResult> callback = null, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel)
        {
            // The callback is optional. When it is null, it is passed on as null, and the
            // operator's answer is available only if MessageBoxWindow reports it some other way.
            Show(content, caption, MessageBoxWindow.MessageBoxType.Ask, button, callback);
        }

        /// <summary>
        /// 通用消息框显示方法
        /// 创建MessageBoxWindow实例并显示
        /// </summary>
        /// <param name="messageBoxText">消息文本内容</param>
        /// <param name="caption">消息框标题</param>
        /// <param name="type">消息类型枚举</param>
        /// <param name="button">按钮类型枚举</param>
        /// <param name="callback">用户操作回调函数</param>
        /// <param name="confirmName">确认按钮自定义文本（可选，默认为空）</param>
        /// <param name="cannelName">取消按钮自定义文本（可选，默认为空）</param>
        public static void Show(string messageBoxText, string caption, MessageBoxWindow.MessageBoxType type, MessageBoxWindow.ButtonType button = MessageBoxWindow.ButtonType.OKCancel, Action<MessageBoxResult> callback = null,string confirmName="",string cannelName = "")
        {
            // A new MessageBoxWindow is created on every call, so no dialog state is shared
            // between calls.
            MessageBoxWindow messageBoxWindow = new MessageBoxWindow();
            // Empty confirmName and cannelName are passed through unchanged when the caller gives
            // none. How the window treats them, whether it blocks, and when the callback runs are
            // all up to MessageBoxWindow.Show.
            messageBoxWindow.Show(messageBoxText, caption, type, button, callback, confirmName, cannelName);
        }
    }
}
