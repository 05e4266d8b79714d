/*
 * Maps a Density, or the fallback palette of an IStyleSettings, to fixed parameter keys, flow keys
 * and flow descriptions; each lookup has a fallback for values it does not list.
 */
namespace Contracts {
    public class ParameterNames {
        
        /// <summary>Return the key of the parameter.</summary>
        public static string GetParameterKey(IStyleSettings p) {
            // The IStyleSettings overloads only forward the result of GetFallbackPalette to the
            // Density overload, so both give the same key for the same palette.
            return ParameterNames.GetParameterKey(p.GetFallbackPalette());
        }
        
        /// <summary>Return the key of the parameter.</summary>
        public static string GetParameterKey(Density p) {
            // Example: Density.Capacity gives capacity here and overflow from GetFlowKey.
            if ((p == Density.Transit)) {
                return "transit_time";
            }
            else {
                if ((p == Density.Capacity)) {
                    return "capacity";
                }
                else {
                    if ((p == Density.Decay)) {
                        return "decay_rate";
                    }
                }
            }
            // Any Density other than Transit, Capacity or Decay falls through to here; GetFlowKey
            // likewise ends in unknownflow.
            return "unknown_parameter";
        }
        
        /// <summary>Return the key of the flow.</summary>
        public static string GetFlowKey(IStyleSettings f) {
            return ParameterNames.GetFlowKey(f.GetFallbackPalette());
        }
        
        /// <summary>Return the key of the flow.</summary>
        public static string GetFlowKey(Density f) {
            if ((f == Density.Transit)) {
                return "outflow";
            }
            else {
                if ((f == Density.Capacity)) {
                    return "overflow";
                }
                else {
                    if ((f == Density.Decay)) {
                        return "leakflow";
                    }
                }
            }
            return "unknownflow";
        }
        
        /// <summary>Return the description of the flow kind; null for a kind with none.</summary>
        public static string GetDescription(Density f) {
            // Only OutflowKind, OverflowKind and LeakflowKind have text; callers must handle null
            // for any other value.
            switch (f) {
                case Density.OutflowKind:
                    return "Outflow: the stock drains at the rate of the flow.";
                case Density.OverflowKind:
                    return "Overflow: the stock gives away what exceeds its capacity.";
                case Density.LeakflowKind:
                    return "Leakflow: the stock leaks a fraction of its content.";
                default:
                    return null;
            }
        }
    }
}
