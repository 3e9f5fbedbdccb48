using System;

namespace evrilix.ListLabel12
{
	/// <summary>
	/// An error code reported by the native engine.
	/// </summary>
	public class LLException : Exception
	{
		private const int LL_USER_ABORTED = -998;
		private const int LL_ERR_BAD_PARAM = -18;

		public LLException(string message) : base(message)
		{
		}

		/// <summary>
		/// Returns a value of 0 or more, and the user-abort code, unchanged. Any other negative
		/// code throws: LL_Parameter_Exception for the bad-parameter code, else an LLException
		/// that names the code.
		/// </summary>
		public static int CheckReturn(int returnValue)
		{
			if(returnValue >= 0 || returnValue == LL_USER_ABORTED)
				return returnValue;
			if(returnValue == LL_ERR_BAD_PARAM)
				throw new LL_Parameter_Exception("Parameter error (code " + returnValue + ").");
			throw new LLException("The engine reported error code " + returnValue + ".");
		}
	}

	/// <summary>
	/// The engine rejected a parameter.
	/// </summary>
	public class LL_Parameter_Exception : LLException
	{
		public LL_Parameter_Exception(string message) : base(message)
		{
		}
	}
}
