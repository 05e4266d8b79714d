/*
 * Keeps a static, ordered list of relation rules and applies every rule to a set of graph nodes on
 * behalf of one owner node. Register puts a new rule ahead of earlier ones, while RegisterLast
 * puts it at the end. Apply visits the nodes once per rule with a fresh RelationCollector and
 * activates what that pass collected before moving to the next rule.
 */
using System;
using System.Collections.Generic;
using App.Abstractions;
using App.Bases;
using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XmlParsing;

namespace App.Events
{
    [Serializable]
    public class RelationRegistry
    {
        internal static FSharpList<RelationBaseType> registeredRules;

        public static void Register(RelationBaseType rule)
        {
            var registeredRule = rule;
            // Prepending makes the most recently registered rule run first in Apply.
            registeredRules = FSharpList<RelationBaseType>.Cons(registeredRule, registeredRules);
        }

        public static void RegisterLast(RelationBaseType rule)
        {
            // Appending copies the whole list, so each call costs time in proportion to the number
            // of rules.
            registeredRules = Operators.op_Append(registeredRules, FSharpList<RelationBaseType>.Cons(rule, FSharpList<RelationBaseType>.Empty));
        }

        public static void Apply(Node node, IEnumerable<GraphNode> nodes, FSharpFunc<GraphNode, bool> filter, bool register)
        {
            // When unregistering, the node is toggled to the Removed document kind before any rule
            // runs and closed with Close2 after all rules have run. With no rules, only these two
            // steps happen.
            if (!register)
            {
                node.Toggle(App.Contracts.DocumentKind.Removed);
            }

            var rules = registeredRules;

            while (rules.TailOrNull != null)
            {
                var rule = rules.HeadOrDefault;
                // A fresh collector per rule keeps each rule's batches and items apart.
                var collector = new RelationCollector(node, register);
                var callback = new GraphSerializerSetup.RelationTypeVisitor(filter, rule, collector);

                // The nodes sequence is enumerated once per rule, so it must yield the same nodes
                // on every pass.
                GraphNode.Visit(nodes, callback);

                // Primary items are activated in the order they were collected, and all of them
                // before any secondary item.
                foreach (var item in collector.TakePrimary())
                {
                    item.Activate();
                }

                foreach (var item in collector.TakeSecondary())
                {
                    item.Activate();
                }

                rules = rules.TailOrNull;
            }

            if (!register)
            {
                node.Close2();
            }
        }

        static RelationRegistry()
        {
            GraphSerializerSetup.InitStage = 0;
        }
    }
}
