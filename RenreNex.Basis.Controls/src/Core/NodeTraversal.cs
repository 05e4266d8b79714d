/*
 * Connects a Domain to five named units held by its owner's opened view, and resolves those units
 * per domain. AttachAll inserts the domain into each unit's activations and DetachAll removes it
 * from the same five. A domain that has been attached can then be resolved through FindNamed and
 * its five fixed-name getters.
 */
using App.Expressions;
using ModelGraph;

namespace Core
{
	using Domain = App.Expressions.Domain;
    public class NodeTraversal
    {
        /// <summary>
        /// Resolves the same five names as DetachAll and the getters below. Each lookup must find a
        /// unit, because its result is used without a null check.
        /// </summary>
        public static void AttachAll(Domain E)
        {
            ChangeArgs P = E.Owner().GetOpenedView().GetClosedView();
            DataUnit initVar = P.Children().Item(ModelGraph.ResourceStrings.ThirdString);
            DataUnit initConstVar = P.Children().Item(ModelGraph.ResourceStrings.FirstString);
            DataUnit specsVar = P.Children().Item(ModelGraph.ResourceStrings.SecondString);
            DataUnit runVar = P.Children().Item(ModelGraph.ResourceStrings.FourthString);
            DataUnit finalVar = P.Children().Item(ModelGraph.ResourceStrings.SeventhString);
            initVar.GetActivations().Insert(E);
            initConstVar.GetActivations().Insert(E);
            specsVar.GetActivations().Insert(E);
            runVar.GetActivations().Insert(E);
            finalVar.GetActivations().Insert(E);
        }

        public static void DetachAll(Domain E)
        {
            ChangeArgs P = E.Owner().GetOpenedView().GetClosedView();
            DataUnit initVar = P.Children().Item(ModelGraph.ResourceStrings.ThirdString);
            DataUnit initConstVar = P.Children().Item(ModelGraph.ResourceStrings.FirstString);
            DataUnit specsVar = P.Children().Item(ModelGraph.ResourceStrings.SecondString);
            DataUnit runVar = P.Children().Item(ModelGraph.ResourceStrings.FourthString);
            DataUnit finalVar = P.Children().Item(ModelGraph.ResourceStrings.SeventhString);
            initVar.GetActivations().RemoveAt(E);
            initConstVar.GetActivations().RemoveAt(E);
            specsVar.GetActivations().RemoveAt(E);
            runVar.GetActivations().RemoveAt(E);
            finalVar.GetActivations().RemoveAt(E);
        }

        // Retrieve a unit by the specified name

        public static DataUnit FindNamed(Domain m, string name)
        {
            // The outer environment is the owner's opened view. A domain equal to it reads the
            // unit directly, while any other domain gets its own entry from the unit's
            // activations, filled by AttachAll. An unknown name yields null.
            Domain outerEnv = m.Owner().GetOpenedView();
            DataUnit v = outerEnv.GetClosedView().Children().Item(name);
            if (ReferenceEquals(outerEnv, m))
            {
                return v;
            }
            else if (v != null)
            {
                return v.GetActivations().Lookup(m);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each getter fixes the name: GetRoot uses the resource string of initVar in AttachAll,
        /// GetParent that of initConstVar, GetChild specsVar, GetSibling runVar and GetLeaf
        /// finalVar.
        /// </summary>
        public static DataUnit GetRoot(Domain m)
        {
            return FindNamed(m, ModelGraph.ResourceStrings.ThirdString);
        }

        public static DataUnit GetParent(Domain m)
        {
            return FindNamed(m, ModelGraph.ResourceStrings.FirstString);
        }

        public static DataUnit GetChild(Domain m)
        {
            return FindNamed(m, ModelGraph.ResourceStrings.SecondString);
        }

        public static DataUnit GetSibling(Domain m)
        {
            return FindNamed(m, ModelGraph.ResourceStrings.FourthString);
        }

        public static DataUnit GetLeaf(Domain m)
        {
            return FindNamed(m, ModelGraph.ResourceStrings.SeventhString);
        }
    }
}
