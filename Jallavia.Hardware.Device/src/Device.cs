/*
 * Holds the host's named arguments in a case-insensitive map. On each read it converts the value
 * to the type asked for, and falls back to a default or throws when a key is missing or null.
 * MetaDictionary is a string map whose Add replaces an existing key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Jallavia.Breeze.Api.Util;

namespace Jallavia.Hardware.Device
{
    /// <summary>Named arguments from the host (settings file / command). Keys are case-insensitive.</summary>
    public class CommandArgs
    {
        private readonly Dictionary<string, object> _values;

        public CommandArgs(IDictionary<string, object> values = null, IBreezeProgress progressManager = null)
        {
            // Copied into a new case-insensitive map, so "Width" and "width" in the input collapse
            // into one key and the later one wins.
            _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (values != null) foreach (var kv in values) _values[kv.Key] = kv.Value;
            // Never null: a missing manager becomes the do-nothing one.
            ProgressManager = progressManager ?? BreezeProgressImpl.CreateEmpty();
        }

        public IBreezeProgress ProgressManager { get; }

        /// <summary>Raw string value, null when absent.</summary>
        public string GetValue(string key) =>
            _values.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;

        /// <summary>
        /// A null value counts as absent and gives the default; a value that fails to convert still
        /// throws.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue) =>
            _values.TryGetValue(key, out var v) && v != null ? ConvertTo<T>(v) : defaultValue;

        public int GetValueInt(string key, int defaultValue = 0) => GetValue(key, defaultValue);
        public short GetValueShort(string key, short defaultValue = 0) => GetValue(key, defaultValue);
        public float GetValueFloat(string key, float defaultValue = 0f) => GetValue(key, defaultValue);
        public bool GetValueBool(string key, bool defaultValue = false) => GetValue(key, defaultValue);

        public string GetValueOrThrowException(string key) => GetValueOrThrowException<string>(key);

        public T GetValueOrThrowException<T>(string key)
        {
            if (!_values.TryGetValue(key, out var v) || v == null)
                throw new ArgumentException("Missing argument: " + key);
            return ConvertTo<T>(v);
        }

        public T GetValueOrDefault<T>(string key) => GetValue(key, default(T));

        private static T ConvertTo<T>(object v)
        {
            // Already of the requested type: returned as is.
            if (v is T t) return t;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var s = v as string;
            // An empty string gives default for any non-string target, e.g. "" read as int gives 0
            // and read as int? gives null.
            if (s != null && s.Length == 0 && target != typeof(string)) return default;
            // Enum names match case-insensitively, and numeric strings are accepted too.
            if (target.IsEnum) return (T)Enum.Parse(target, Convert.ToString(v, CultureInfo.InvariantCulture), true);
            // "1" is true and "0" is false; any other string goes to bool.Parse, so "yes" throws.
            if (target == typeof(bool) && s != null) return (T)(object)(s == "1" || bool.Parse(s == "0" ? "false" : s));
            // Converts to the underlying type for nullables, e.g. "12" to int gives 12, while
            // "1.5" to int throws.
            return (T)Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Extra key/value metadata written with a capture.</summary>
    public class MetaDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Hides Dictionary.Add, so a duplicate key replaces the value through a MetaDictionary
        /// reference. Through a plain Dictionary reference, the base Add still throws.
        /// </summary>
        public new void Add(string key, string value) => this[key] = value;
    }
}
