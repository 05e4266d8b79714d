/*
 * Overrides two FactoryBase members: b yields a new XmlRecord and a(u) a new DocumentView for the
 * given Context, both built from this factory's InitialTime and Method values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using A;

namespace App.Xml
{
	[Serializable]
	public partial class DocumentFactory : FactoryBase
	{
		public override EntryTemplate b()
		{
			return new XmlRecord(InitialTime, Method);
		}

		public override IEdit a(Context u)
		{
			return new DocumentView(u, InitialTime, A, Method);
		}
	}
}
