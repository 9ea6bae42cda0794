/*
 * Contract for managing stages. It can load a stage's scene, switch to a stage that replaces all
 * others, unload one, and forward act loads to a stage by id. EStageLoadState names the phases
 * reported while loading and unloading.
 */
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace eltero.core
{
    public enum EStageLoadState
    {
        Load = 0,

        Loading,

        Loaded,

        Unload,

        Unloading,

        Unloaded,
    }

    public interface IStageService
    {
        IStage GetStage(string stageId);
        Task<IStage> LoadStageAsync(string stageId);

        Task<IStage> SwitchStageAsync(string stageID);
        Task UnloadStageAsync(string stageId);
        void LoadAct(string stageId, string actId);
        void UnloadAct(string stageId);

        bool AllActStarted { get; }
    }
}
