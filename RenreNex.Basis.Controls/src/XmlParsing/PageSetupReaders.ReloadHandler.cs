/*
 * An event callback that rebuilds a SettingsControl's store and then raises events on that
 * control.
 */
using App.Contracts;
using App.Bases;
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace XmlParsing;

internal static partial class PageSetupReaders
{
    [Serializable]
    internal sealed class Domain : FSharpFunc<EventArgs, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SettingsControl Owner;

        public FSharpRef<SettingsControl> OwnerRef;

        [DebuggerNonUserCode]
        internal Domain(SettingsControl aa, FSharpRef<SettingsControl> ab) : base()
        {
            Owner = aa;
            OwnerRef = ab;
        }

        /// <summary>
        /// Saves Owner.iz.it before replacing Owner.iz with a SettingStore built from
        /// Owner.ix.GetFormat() and Owner.iy. It then always triggers jc, and triggers ja only when
        /// the new it differs from the saved one under F# generic equality. Both events get
        /// OwnerRef.contents, passed through CheckThis, as sender.
        /// </summary>
        public sealed override Unit Invoke(EventArgs aa)
        {
            Box ab = Owner.iz.it;

            Owner.iz = new SettingStore(Owner.ix.GetFormat(), Owner.iy);
            Owner.jc.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis(OwnerRef.contents), aa);

            Box ac = Owner.iz.it;

            if (!ac.EqualsWithComparer(ab, LanguagePrimitives.GenericEqualityComparer))
            {
                Owner.ja.Trigger(LanguagePrimitives.IntrinsicFunctions.CheckThis(OwnerRef.contents), aa);

                return null!;
            }

            return null!;
        }
    }
}
