using System;
using System.Collections.Generic;

namespace Torrimex.Navsuite.SharedLocalModules.AIS {
	/// <summary>
	/// Retricts access to the list of AISSafetyMessage
	/// </summary>
	[global::System.Reflection.Obfuscation(Feature = "renaming")]
	public interface IAISSafetyMessageList {
		/// <summary>
		/// Get a list of AISSafetyMessage
		/// </summary>
		/// <returns>A list of AISSafetyMessage</returns>
		List<AISSafetyMessage> GetList();
		/// <summary>
		/// Update the message in the list passing the 
		/// data base on AIS stream message type
		/// </summary>
		/// <param name="data">AIS Safety message value</param>
		void Update(object data);
		/// <summary>
		/// Remove all messages
		/// </summary>
		void Clear();
		/// <summary>
		/// Return the AIS Safety message by its guid
		/// </summary>
		/// <param name="guid">Message guid</param>
		/// <returns>AISSafetyMessage</returns>
		AISSafetyMessage GetMessage(Guid guid);
		/// <summary>
		/// Get a message by its ID
		/// </summary>
		/// <param name="key">Message ID</param>
		/// <returns>AISSafetyMessage</returns>
		AISSafetyMessage GetMessage(string key);
	}
}
