/*
 * A string request and a Type-based response, with the current state readable through Status.
 */
using System;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.SharedLocalModules.RequestResponce {

	[global::System.Reflection.Obfuscation(Feature = "renaming")]
	public enum RequestResponceStatusEnum {
		/// <summary>
		/// Being 0, Idle is the default value of an unset field.
		/// </summary>
		Idle,
		Busy,
		RequestSent,
	} // enum 


	internal interface IRequestResponce {

		RequestResponceStatusEnum Status {
			get;
		}

		void Request( String request );

		void Responce( Type target );
	} // IRequestResponce 

}
