namespace DrariBex.SkyDrive.Enum
{
    /// <summary>
    /// A default LoginState is Succeed, the first member with value 0.
    /// </summary>
    public enum LoginState
    {
        /// <summary>
        /// 成功
        /// </summary>
        Succeed,
        /// <summary>
        /// 失败
        /// </summary>
        Failed,
        /// <summary>
        /// 等待
        /// </summary>
        Wait
    }
}
