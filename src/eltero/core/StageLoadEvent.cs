/*
 * Notice sent while a stage loads or unloads, giving its phase, id, instance and completion
 * fraction.
 */
namespace eltero.core
{
    public struct StageLoadEvent
    {
        /// <summary>
        /// 流程开始、进行中和结束
        /// </summary>
        public EStageLoadState state;

        public string stageId;
        public IStage stage;
        public float progress;
    }
}
