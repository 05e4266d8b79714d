/*
 * Exception subclass with a message-taking constructor and a parameterless one.
 */
using System;
#nullable disable

namespace Core
{
	public class CacheException : Exception
	{
		public CacheException(string msg) : base(msg)
		{
		}

		public CacheException()
		{
		}
	}
}
