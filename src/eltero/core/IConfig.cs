/*
 * Key-value settings store: set objects, then read them back typed, as strings or as floats.
 */
namespace eltero.core {
    public interface IConfig {
        void Set(string key, object value);

        T Get<T>(string key, T defaultValuel);

        string this[string key] { get; }

        float GetFloat(string key,float def = 0f);
    }
}
