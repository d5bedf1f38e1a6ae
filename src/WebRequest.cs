/*
 * Abstract base declaring one member: Execute, which returns a SimplePromise.
 */
using DalnoNor.Framework;
using DalnoNor.Framework.JSON;
using UnityEngine;

public abstract class WebRequest
{
	public abstract SimplePromise Execute ();
}
