/*
 * Writes one relation as an XML element whose name comes from the relation type. Its attributes
 * carry the source guid, the target guid and a cardinality taken from the functor case, and the
 * functor's label text becomes a child name element.
 */
using System;
using System.Xml;

namespace App.Events
{
    [Serializable]
    public class RelationWriter
    {
        public static void WriteRelation(
            XmlWriter wr,
            string sourceGuid,
            string targetGuid,
            RelationFunctor functor)
        {
            RelationType relationType;
            string rel;
            string name;

            // The functor case sets the cardinality: 1 (ByName) gives 1:*, 2 (ByPath) gives *:1,
            // and 3 (ByRange) gives *:*. Any other key is cast to ByKey and written as 1:1.
            switch (functor.Key)
            {
                case 1:
                    {
                        var byName = (RelationFunctor.ByName)functor;
                        relationType = byName.KeyItem;
                        rel = "1:*";
                        name = byName.LabelText;
                        break;
                    }
                case 2:
                    {
                        var byPath = (RelationFunctor.ByPath)functor;
                        relationType = byPath.KeyItem;
                        rel = "*:1";
                        name = byPath.LabelText;
                        break;
                    }
                case 3:
                    {
                        var byRange = (RelationFunctor.ByRange)functor;
                        relationType = byRange.KeyItem;
                        rel = "*:*";
                        name = byRange.LabelText;
                        break;
                    }
                default:
                    {
                        var byKey = (RelationFunctor.ByKey)functor;
                        relationType = byKey.KeyItem;
                        rel = "1:1";
                        name = byKey.LabelText;
                        break;
                    }
            }

            string elementName;

            // Tags 1 to 4 map to aggregate, additive, associate and reference. Every other tag,
            // including 0, writes composite.
            switch (relationType.Tag)
            {
                case 1:
                    {
                        elementName = "aggregate";
                        break;
                    }
                case 2:
                    {
                        elementName = "additive";
                        break;
                    }
                case 3:
                    {
                        elementName = "associate";
                        break;
                    }
                case 4:
                    {
                        elementName = "reference";
                        break;
                    }
                default:
                    {
                        elementName = "composite";
                        break;
                    }
            }

            // The attributes must come before the name child, because XmlWriter refuses attributes
            // once element content has begun. For example, a ByPath functor of a tag-4 type
            // labelled owner yields a reference element with card *:1 and a name child holding
            // owner.
            wr.WriteStartElement(elementName);
            wr.WriteAttributeString("source-guid", sourceGuid);
            wr.WriteAttributeString("target-guid", targetGuid);
            wr.WriteAttributeString("card", rel);
            wr.WriteElementString("name", name);
            wr.WriteEndElement();
        }
    }
}
