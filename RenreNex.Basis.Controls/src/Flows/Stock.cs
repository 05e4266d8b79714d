/*
 * A chart element holding a Scale stock type and a set of linked flows. Changing the type runs in
 * a fixed order. First the changing handlers, the cached view and the cached layer are told, while
 * the old value can still be read. Then the value is stored. Then the layer, the view and the
 * changed handlers are told, in reverse order. Finally StockTypeChanged fires. StockLayer turns
 * the two notices into an undoable command. The type is written to XML only when it differs from
 * the default.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Abstractions;
using Domain;
using Factories;
using Model;

namespace Flows
{
    public class Stock : ElementBase
    {
        private Scale stockType;
        /// <summary>
        /// changingHandlers, filled by AddFlowListener, run before a change; changedHandlers,
        /// filled by AddStockListener, run after it.
        /// </summary>
        private MoveHandler changingHandlers;
        private MoveHandler changedHandlers;
        private readonly FlowConnections connections = new FlowConnections();

        /// <summary>
        /// Raised after the stock type has changed.
        /// </summary>
        public event EventHandler StockTypeChanged;

        public Stock()
        {
            stockType = DefaultStockType();
        }

        public void AddFlowListener(MoveHandler handler)
        {
            changingHandlers += handler;
        }

        public void RemoveFlowListener(MoveHandler handler)
        {
            changingHandlers -= handler;
        }

        public void AddStockListener(MoveHandler handler)
        {
            changedHandlers += handler;
        }

        public void RemoveStockListener(MoveHandler handler)
        {
            changedHandlers -= handler;
        }

        public Scale StockType()
        {
            return stockType;
        }

        public void SetStockType(Scale value)
        {
            // Setting the value the stock already has does nothing: there are no notices, no undo
            // record and no event.
            if (stockType != value)
            {
                // The changing notice must come before the assignment, so that StockLayer.Submit
                // reads the old type from StockType().
                NotifyFlowChanging(Weighting.StockType);
                stockType = value;
                // After the assignment, StockLayer.SubmitInverse reads the new type.
                NotifyFlowChanged(Weighting.StockType);
                // StockTypeChanged is raised only here. Assign, Reset and ReadXml write the field
                // directly, without this event or any notice.
                StockTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The flows linked to the stock: its inflows on the left, its outflows on the right.
        /// </summary>
        public FlowConnections GetConnections()
        {
            return connections;
        }

        /// <summary>
        /// The inflows of the stock, in their order.
        /// </summary>
        public IEnumerable<IChartElement> InflowSeq
        {
            get { return connections.GetFlows(Alignment.Left); }
        }

        protected virtual void NotifyFlowChanging(Weighting member)
        {
            if (changingHandlers != null)
            {
                changingHandlers(this, member);
            }
            // The view and layer are notified only once they exist. The casts expect the objects
            // built by CreateView and CreateLayer below.
            if (cachedView != null)
            {
                AsObserver(cachedView).Submit(member);
            }
            if (cachedLayer != null)
            {
                AsLayer(cachedLayer).Submit(member);
            }
        }

        protected virtual void NotifyFlowChanged(Weighting member)
        {
            if (cachedLayer != null)
            {
                AsLayer(cachedLayer).SubmitInverse(member);
            }
            if (cachedView != null)
            {
                AsObserver(cachedView).SubmitInverse(member);
            }
            if (changedHandlers != null)
            {
                changedHandlers(this, member);
            }
        }

        /// <summary>
        /// Reservoir is used at construction, on Reset, and as the value WriteXml leaves out. An
        /// override changes all three together.
        /// </summary>
        protected virtual Scale DefaultStockType()
        {
            return Scale.Reservoir;
        }

        private static NullStockLayer AsObserver(ShapeView view)
        {
            return (NullStockLayer)view;
        }

        private static StockLayer AsLayer(ShapePart layer)
        {
            return (StockLayer)layer;
        }

        protected override ShapeView CreateView()
        {
            return new NullStockLayer(this);
        }

        protected override ShapePart CreateLayer()
        {
            return new StockLayer(this);
        }

        /// <summary>
        /// The type is copied straight into the field, bypassing SetStockType, so no notices, undo
        /// records or event occur. The cast throws if the source is not a Stock.
        /// </summary>
        public override void Assign(IShape source)
        {
            base.Assign(source);
            Stock stock = (Stock)source;
            stockType = stock.stockType;
        }

        public override void Reset()
        {
            base.Reset();
            stockType = DefaultStockType();
        }

        /// <summary>
        /// For example, a Conveyer stock adds a stock element containing one type element with the
        /// text Conveyer after the base content, while a Reservoir stock adds nothing.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            if (stockType != DefaultStockType())
            {
                writer.WriteStartElement("stock");
                writer.WriteElementString("type", StockTypeConverter.ToLabel(stockType));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A stock element is consumed here, and anything else goes to the base reader. Only the
        /// first type child directly under stock is used; deeper or repeated type elements are read
        /// past. An unknown label makes ParseStockType throw.
        /// </summary>
        public override bool ReadXml(XmlReader reader)
        {
            if (reader.IsStartElement("stock"))
            {
                if (!reader.IsEmptyElement)
                {
                    bool typeRead = false;
                    int depth = reader.Depth;
                    // Reading continues until the reader comes back up to the stock element's
                    // depth or input ends. An empty stock element skips the loop and leaves the
                    // type unchanged.
                    while (reader.Read() && reader.Depth > depth)
                    {
                        if (reader.Depth == depth + 1 && !typeRead && reader.IsStartElement("type"))
                        {
                            stockType = StockTypeConverter.ParseStockType(reader.ReadString());
                            typeRead = true;
                        }
                    }
                }
                return true;
            }
            return base.ReadXml(reader);
        }
    }
}
