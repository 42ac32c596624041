/*
 * A serializable generic wrapper holding a single array of T named all.
 */
using System;

[Serializable]
public class HTabel<T>
{
	public T[] all;
}
