using System.Threading.Tasks;

namespace eltero.core
{
    /// <summary>
    /// One step inside a stage; a stage runs one act at a time.
    /// </summary>
    public interface IAct
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 所属Stage
        /// </summary>
        public IStage Stage { get; set; }


        /// <summary>
        /// 是否已加载并启动
        /// </summary>
        public bool IsStarted { get; }

        /// <summary>
        /// The result tells whether the act actually started.
        /// </summary>
        public Task<bool> StartAsync();
        public Task StopAsync();
    }
}
