using System;
using Object = System.Object;
using System.Diagnostics.CodeAnalysis;

namespace eltero.core
{
	public interface IInjectable
	{
		bool IsInjected { get; set; }
	}

	
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
		/// <summary>
		/// Name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// A null name becomes empty, the same key the registry extensions use for unnamed entries.
		/// </summary>
		public InjectAttribute(string name = null) => Name = name ?? string.Empty;
	}
}
