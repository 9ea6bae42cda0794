using System.Threading.Tasks;

namespace eltero.core
{
    /// <summary>
    /// Stage：Unity Scene，每次只允许存在一个IStage
    /// Stage除了Scene类似，只有一个Act
    /// </summary>
    public interface IStage
    {
        /// <summary>
        /// Set to the scene name or address the stage was loaded with.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 初始Act ID，作为加载场景进入Stage时的默认Act
        /// </summary>
        string StartActId { get; }

        /// <summary>
        /// Null when no act is loaded.
        /// </summary>
        IAct CurrentAct { get; }

        /// <summary>
        /// 启动时要载入的场景，载入并执行第一个Act
        /// </summary>
        Task StartAsync();

        /// <summary>
        /// Called after the current act has been unloaded, before the scene is released.
        /// </summary>
        Task Stop();

        /// <summary>
        /// 指定ID的Act
        /// </summary>
        /// <param name="actId"></param>
        /// <returns></returns>
        Task<IAct> LoadActAsync(string actId);

        /// <summary>
        /// 卸载当前Act
        /// </summary>
        /// <returns></returns>
        Task UnloadActAsync(bool requestNextAct = true);
    }
}
