namespace ZalviMex.Models
{
    /// <summary>
    /// 用户角色，按成员名称保存
    /// </summary>
    public enum Role
    {
        /// <summary>未知</summary>
        Unknown = 0,
        /// <summary>财务</summary>
        财务 = 1
    }
}
