using System.Collections.Generic;

namespace CapSure2.Core.SettingsPersistence
{
	/// <summary>
	/// Settings are addressed by module name plus key.
	/// </summary>
	public interface ISettingsPersistence
	{
		/// <summary>
		/// Retrieves value object from settings file.
		/// </summary>
		/// <param name="module">Name of the module associated with setting.</param>
		/// <param name="key">Key for which setting is identified.</param>
		/// <returns></returns>
		T? GetDataVal<T>(string module, string key) where T:struct;

		/// <summary>
		/// Retrieves reference object from settings file.
		/// </summary>
		/// <param name="module">Name of the module associated with setting.</param>
		/// <param name="key">Key for which setting is identified.</param>
		T GetDataRef<T>(string module, string key) where T : class;

        /// <summary>
        /// Value and reference types use separate methods because T? can only be declared for value
        /// types here.
        /// </summary>
        T GetDataRefObj<T>(string module, string key) where T : class;

        /// <summary>
        /// Returns a List of T, unlike GetDataRefObj, which returns a single object.
        /// </summary>
        List<T> GetDataRefObjList<T>(string module, string key) where T : class;

        /// <summary>
		/// Stores value object in setting file.
		/// </summary>
		/// <param name="module">Name of the module associated with setting.</param>
		/// <param name="key">Key for which setting is identified.</param>
		/// <param name="data">The value to store.</param>
		void SetDataVal<T>(string module, string key, T? data) where T:struct;


        /// <summary>
		/// Stores reference object in setting file.
		/// </summary>
		/// <param name="module">Name of the module associated with setting.</param>
		/// <param name="key">Key for which setting is identified.</param>
		/// <param name="data">The reference to store.</param>
		void SetDataRef<T>(string module, string key, T data) where T : class;

        void SetDataRefObj<T>(string module, string key, T data) where T : class;

        void SaveSettings();

        /// <summary>
        /// Clears the settings of one module only, chosen by its name.
        /// </summary>
        void ClearSettings(string module);
    }
}
