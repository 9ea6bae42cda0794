using System.Threading.Tasks;
using UnityEngine;

namespace eltero.core
{
	/// <summary>
	/// An act on a GameObject; AStage destroys the object when the act is unloaded.
	/// </summary>
	public abstract class AGameAct : MonoBehaviour, IAct
	{
		public string Id { get; set; }

		public IStage Stage { get; set; }

		public bool IsStarted { get; protected set; }

		/// <summary>
		/// False, doing nothing, when the act has already started.
		/// </summary>
		public virtual Task<bool> StartAsync()
		{
			if (IsStarted)
				return Task.FromResult(false);
			IsStarted = true;
			GContext.Publish(new ActStartedEvent { act = this });
			return Task.FromResult(true);
		}

		public virtual Task StopAsync()
		{
			IsStarted = false;
			GContext.Publish(new ActStopedEvent { act = this });
			return Task.CompletedTask;
		}
	}
}
