/*
 * Keeps a registry of running stages keyed by id, each found on a root object of a Unity scene,
 * alongside the Addressables scene instances it loaded itself. Loading reuses or loads the scene,
 * then registers, injects and starts the stage. Switching stops every stage and loads the new
 * scene in Single mode. Unloading stops the stage and releases its scene through Addressables or,
 * when none was recorded, through SceneManager. Progress is published as StageLoadEvent through
 * GContext.
 */
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.AddressableAssets;
using System.Threading.Tasks;
using System.Collections;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Assertions;


namespace eltero.core
{
public class StageService : IStageService, System.IDisposable
{
    /// <summary>
    /// A stage id doubles as its scene name and Addressables key.
    /// </summary>
    Dictionary<string, IStage> stageDict = new Dictionary<string, IStage>();
    /// <summary>
    /// Holds only scenes loaded here through Addressables; a registered stage missing from it is
    /// unloaded by name through SceneManager.
    /// </summary>
    Dictionary<string, SceneInstance> sceneInstanceDict = new Dictionary<string, SceneInstance>();

    /// <summary>
    /// False when no stage is registered; otherwise true only if every stage has a current act that
    /// reports started.
    /// </summary>
    public bool AllActStarted =>
        stageDict.Count == 0 ? false : stageDict.Values.All(e => e.CurrentAct?.IsStarted ?? false);

    /// <summary>
    /// Unloads every registered stage as UnloadStageAsync does, then clears the registry; the
    /// service is unusable afterwards.
    /// </summary>
    public async void Dispose()
    {
        // A copy, since each unload removes its stage from the registry.
        foreach (var stage in stageDict.Values.ToList())
        {
            await DestroyStageAsync(stage.Id);
        }
        stageDict.Clear();
        stageDict = null;
    }

    /// <summary>
    /// Unknown ids return null.
    /// </summary>
    public IStage GetStage(string stageId)
    {
        stageDict.TryGetValue(stageId, out var stage);
        return stage;
    }

    public async Task<IStage> LoadStageAsync(string stageId)
    {
        var stage = await CreateStageAsync(stageId);
        await stage.StartAsync();
        return stage;
    }

    public async Task<IStage> SwitchStageAsync(string stageID)
    {
        // Here the Load event carries progress 0 and the Loaded event carries 1, whereas
        // CreateStageAsync leaves progress unset.
        GContext.Publish(new StageLoadEvent { state = EStageLoadState.Load, stageId = stageID, progress = 0f });
        Assert.IsTrue(stageDict.Values.All(stage => stage.CurrentAct != null),
            "Stackе"
        );
        // Old scenes are not unloaded here, because the Single-mode load below closes every open
        // scene, so only the bookkeeping is dropped.
        foreach (var oldStage in stageDict.Values)
        {
            // Passing false stops the stage from requesting a next act while it is being torn
            // down.
            await oldStage.UnloadActAsync(false);
            await oldStage.Stop();

            ContainerStageExtenssion.Unregister(GContext.container, oldStage);
            sceneInstanceDict.Remove(oldStage.Id);
        }

        await Resources.UnloadUnusedAssets();
        // Cleared only after the loop, since removing entries while enumerating the dictionary
        // would throw.
        stageDict.Clear();

        var handle = Addressables.LoadSceneAsync(stageID, LoadSceneMode.Single);
        await DoLoadSceneWithEvent(handle, stageID);
        sceneInstanceDict.Add(stageID, handle.Result);
        Scene stageScene = handle.Result.Scene;

        var stage = await RegisterStage(stageScene, stageID);
        await stage.StartAsync();
        GContext.Publish(new StageLoadEvent { state = EStageLoadState.Loaded, stageId = stageID, stage = stage, progress = 1f });

        // Frees assets that only the replaced scenes referenced.
        await Resources.UnloadUnusedAssets();

        return stage;
    }

    public async Task UnloadStageAsync(string stageId)
    {
        // Unknown id is a no-op.
        if (!stageDict.TryGetValue(stageId, out var stage)) return;

        await stage.UnloadActAsync(false);
        await stage.Stop();
        
        ContainerStageExtenssion.Unregister(GContext.container, stage);

        stageDict.Remove(stageId);

        if (sceneInstanceDict.TryGetValue(stageId, out var scene))
        {
            await Addressables.UnloadSceneAsync(scene).Task;
            sceneInstanceDict.Remove(stageId);
        }
        else
        {
            await SceneManager.UnloadSceneAsync(stageId);
        }
    }

    /// <summary>
    /// Reuses a scene already loaded under that name instead of loading it again, and such a scene
    /// gets no SceneInstance entry. A repeated stage id throws in Dictionary.Add.
    /// </summary>
    protected virtual async Task<IStage> CreateStageAsync(string stageId)
    {
        GContext.Publish(new StageLoadEvent {state = EStageLoadState.Load, stageId = stageId});
        Scene stageScene = SceneManager.GetSceneByName(stageId);
        if (!stageScene.IsValid())
        {
            var handle = Addressables.LoadSceneAsync(stageId, LoadSceneMode.Additive);
            await DoLoadSceneWithEvent(handle, stageId);
            sceneInstanceDict.Add(stageId, handle.Result);
            stageScene = handle.Result.Scene;
            handle = default;
        }

        Assert.IsTrue(stageScene.IsValid());
        // Unity places newly created objects in the active scene, so the stage scene is made
        // active before the stage is registered and started.
        SceneManager.SetActiveScene(stageScene);

        var stage = await RegisterStage(stageScene, stageId);
        GContext.Publish(new StageLoadEvent { state = EStageLoadState.Loaded, stageId = stageId, stage = stage });

        return stage;
    }

    /// <summary>
    /// Finds the stage among the scene's root objects, names it with the stage id, records it, then
    /// injects it and registers it with the container.
    /// </summary>
    private async Task<IStage> RegisterStage(Scene stageScene, string stageId)
    {
        GameObject[] rootObjs = stageScene.GetRootGameObjects();
        GContext context = null;
        IStage stage = null;
        foreach (var robj in rootObjs)
        {
            context = robj.GetComponent<GContext>();
            if (context != null) { break; }
        }
        if (context != null)
        {
            // Yields until the context finishes initialising, so the stage is read only after its
            // context is set up.
            while (!context.IsInited)
            {
                await Task.Yield();
            }
            // The stage must be a component on the same object as the context.
            stage = context.GetComponent<AStage>();
            ((AStage)stage).Id = stageId;
        }
        else
        {
            // Without a context, the first root object carrying an AStage supplies the stage.
            foreach (var robj in rootObjs)
            {
                var astage = robj.GetComponent<AStage>();
                if (astage != null)
                {
                    astage.Id = stageId;
                    stage = astage;
                    break;
                }
            }
        }
        Assert.IsNotNull(stage);

        // Add throws on an id that is already registered, so the same stage id cannot be
        // registered twice.
        stageDict.Add(stageId, stage);
        
        GContext.Inject(stage);
        ContainerStageExtenssion.Register(GContext.container, stage);

        return stage;
    }

    /// <summary>
    /// Publishes Loading only when the percentage changes, checking once per frame, and the events
    /// carry no stage id. For readings 0, 0, 0.4 and 0.4, only 0.4 is published, because tracking
    /// starts at 0.
    /// </summary>
    IEnumerator DoLoadSceneWithEvent(AsyncOperationHandle<SceneInstance> handle, string stageID)
    {
        float progress = 0;
        while (!handle.IsDone)
        {
            float currentProcess = handle.PercentComplete;
            if (progress != currentProcess)
            {
                GContext.Publish(new StageLoadEvent {state = EStageLoadState.Loading, progress = currentProcess});
                progress = currentProcess;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Brackets the stage's unload with Unload and Unloaded events.
    /// </summary>
    protected virtual async Task DestroyStageAsync(string stageId)
    {
        // Unloaded is still published when the id is unknown and nothing was unloaded.
        GContext.Publish(new StageLoadEvent {state = EStageLoadState.Unload, stageId = stageId});
        await UnloadStageAsync(stageId);
        GContext.Publish(new StageLoadEvent {state = EStageLoadState.Unloaded, stageId = stageId});
    }

    private IEnumerator UnloadStageSceneWithEvent(string stageId)
    {
        AsyncOperation op = SceneManager.UnloadSceneAsync(stageId);
        float progress = 0f;
        while (!op.isDone)
        {
            if (progress != op.progress)
            {
                progress = op.progress;
                GContext.Publish(new StageLoadEvent {stageId = stageId, progress = progress});
            }
            yield return null;
        }
    }

    /// <summary>
    /// Runs fire-and-forget, so callers cannot await the act load. Unknown stage ids are ignored.
    /// </summary>
    public async void LoadAct(string stageId, string actId)
    {
        if (!stageDict.TryGetValue(stageId, out var stage)) return;
        await stage.LoadActAsync(actId);
    }

    public async void UnloadAct(string stageId)
    {
        if (!stageDict.TryGetValue(stageId, out var stage)) return;
        // Uses the default requestNextAct, unlike the stage teardowns above, which pass false.
        await stage.UnloadActAsync();
    }
}
}
