using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.AddressableAssets;
using System;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace eltero.core
{
    /// <summary>
    /// GContext == World, GContext holds Scopes and events for it's scope
    /// </summary>
    [DefaultExecutionOrder(-50)]
    public abstract class GContext : MonoBehaviour
    {
        /// <summary>
        /// Left empty on the root context. On any other context it points to the root prefab, which
        /// is instantiated if no root is ready yet.
        /// </summary>
        public AssetReferenceGameObject rootRef;

        protected static GContext root;
        /// <summary>
        /// Set by the first context that instantiates the root, so no other context instantiates it again.
        /// </summary>
        private static bool rootRequested;

        /// <summary>
        /// Container for storing instances. This container is available for all contexts,
        /// </summary>
        public static Container container { get; protected set; } = new Container();
        /// <summary>
        /// Static, so every context shares one container and one event aggregator.
        /// </summary>
        protected static IEventAggregator eventAggregator = new EventAggregator();

        public static bool Ready { get; protected set; }
        public bool IsInited { get; protected set; }
    
        public static IObservable<T> OnEvent<T> () => eventAggregator.GetEvent<T>();
        public static void Publish<T> (T evt) => eventAggregator.Publish(evt);

        public static void Inject (object obj, Container.IScope scope = null) => Injector.Inject(obj, scope ?? container);

        public Action OnInited;

        private async void Awake()
        {
            IsInited = false;
            
            if (!rootRef.RuntimeKeyIsValid())
            {
                Debug.Log($"<color=orange>Root GContext [{gameObject.name}] Init</color>");
                Assert.IsNull(root, "GameContext should be singleton");
                root = this;
                DontDestroyOnLoad(gameObject);
                
                // Ready is set only after the root's own setup finishes, so other contexts can
                // rely on its registrations.
                await SetupAsync();
                 
                Debug.Log($"<color=orange>Root GContext [{gameObject.name}] Inited</color>");
                Ready = true;
            }
            else
            {
                if (!Ready)
                {
                    // Finishing instantiation does not mean the root has finished setting up,
                    // because its Awake runs asynchronously. Poll once per frame until Ready.
                    // Only a context that finds no root, and none requested, instantiates it.
                    if (root == null && !rootRequested)
                    {
                        rootRequested = true;
                        await rootRef.InstantiateAsync();
                    }
                    while (!Ready)
                    {
                        await Awaiters.NextFrame;
                    }
                }

                Debug.Log($"<color=magenta>[GContext]{gameObject.name} SetUp</color>");
                await SetupAsync();
                Debug.Log($"<color=magenta>[GContext]{gameObject.name} inited</color>");
            }

           
            // On both paths this runs only after SetupAsync has completed.
            IsInited = true;
           

            OnInited?.Invoke();
        }
      
        /// <summary>
        /// Reserved for scope setup. Configure what components should be run, how and when.
        /// </summary>
        protected abstract Task SetupAsync();
      
        protected virtual void OnDestroy()
        {
            // Drops subscribers so a destroyed context holds no callbacks.
            OnInited = null;
        }
    }
}
