namespace ML9MiniNearLink.Common
{
    #region Using Directives

    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;

    #endregion

    /// <summary>
    /// JSON数据格式
    /// </summary>
    public static partial class JsonData
    {
    }
}
