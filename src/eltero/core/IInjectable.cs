/*
 * Flags whether an object has already had its dependencies injected.
 */
namespace eltero.core
{
    public interface IInjectable
    {
        bool IsInjected { get; set; }
    }
}
