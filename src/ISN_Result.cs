using UnityEngine;

/// <summary>
/// Records whether an operation succeeded and, on failure, the error that caused it.
/// </summary>
public class ISN_Result  {

	protected ISN_Error _Error = null;
	/// <summary>
	/// Starts true, so only the bool constructor or SetError can mark a failure.
	/// </summary>
	protected bool _IsSucceeded = true;

	public ISN_Result (bool IsResultSucceeded) {
		_IsSucceeded = IsResultSucceeded;
	}

	public ISN_Result (ISN_Error e) {
		SetError(e);
	}

	public ISN_Result (string errorData)
	{
		ISN_Error e = new ISN_Error (errorData);
		SetError(e);
	}
		
	//--------------------------------------
	//  GET/SET
	//--------------------------------------

	public bool IsSucceeded
	{
		get {
			return _IsSucceeded;

		}
	}

	public bool IsFailed
	{
		get {
			return !_IsSucceeded;

		}
	}

	public ISN_Error Error
	{
		get {
			return _Error;
		}
	}

	/// <summary>
	/// Any call marks the result failed, even one passing null.
	/// </summary>
	public void SetError(ISN_Error e) 
	{
		_Error = e;
		_IsSucceeded = false;
	}

}
