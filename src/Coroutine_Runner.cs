/*
 * Lets Lua wait on a Unity yield instruction or an IEnumerator and then run a C# callback;
 * CoroutineConfig exposes WaitForSeconds and WWW to xLua.
 */
using XLua;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

[LuaCallCSharp]
public class Coroutine_Runner : MonoBehaviour
{
	public void YieldAndCallback(object to_yield, Action callback)
	{
		StartCoroutine(CoBody(to_yield, callback));
	}

	private IEnumerator CoBody(object to_yield, Action callback)
	{
		if (to_yield is IEnumerator)
		{
			// A nested IEnumerator runs as its own coroutine, so the callback waits for it to
			// finish.
			yield return StartCoroutine((IEnumerator)to_yield);
		}
		else
		{
			yield return to_yield;
		}
		callback();
	}
}

public static class CoroutineConfig
{
	[LuaCallCSharp]
	public static List<Type> LuaCallCSharp
	{
		get
		{
			return new List<Type>()
			{
				typeof(WaitForSeconds),
				typeof(WWW)
			};
		}
	}
}
