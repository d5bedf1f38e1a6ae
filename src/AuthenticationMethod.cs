/*
 * Two values naming authentication options: Standard and Google.
 */
using UnityEngine;



public enum AuthenticationMethod
{
	Standard,
	Google
}
