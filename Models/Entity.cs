using System;

namespace ZalviMex.Models
{
    /// <summary>
    /// 码表实体，每个新实例都有新的 Id
    /// </summary>
    public abstract class Entity
    {
        public Guid Id { get; protected set; } = Guid.NewGuid();
    }
}
