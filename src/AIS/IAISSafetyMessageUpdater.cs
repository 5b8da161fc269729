namespace Torrimex.Navsuite.SharedLocalModules.AIS {
	/// <summary>
	/// The message updater interface
	/// </summary>
	[global::System.Reflection.Obfuscation(Feature = "renaming")]
	internal interface IAISSafetyMessageUpdater {
		/// <summary>
		/// Safety message
		/// </summary>
		AISSafetyMessage Source { get; set; }
		/// <summary>
		/// Next updater
		/// </summary>
		IAISSafetyMessageUpdater Next { get; set; }
		/// <summary>
		/// Update the message
		/// </summary>
		/// <param name="data">Data</param>
		void Update(object data);
	}
}
