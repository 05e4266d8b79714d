using System;
using Diagram;
using Shapes;

namespace App.Labels;

/// <summary>
/// Represents an abstract connector that connects to or disconnects from its source surface.
/// </summary>
public abstract class ConnectorBase : LinkBase
{
    /// <summary>
    /// Instantiates the connector by the specified text of label.
    /// </summary>
    public ConnectorBase(string labelText) : base(labelText)
    {
    }

    /// <summary>
    /// Gets the source surface.
    /// </summary>
    public SurfaceBase? GetSource()
    {
        return mSource;
    }

    /// <summary>
    /// Processes the connector.
    /// </summary>
    public override void Process(EventArgs e)
    {
        // The base processing runs first, and then the connection state decides whether to connect
        // to the source or disconnect from it.
        base.Process(e);
        if (IsConnected())
        {
            // The source can be null, and it is passed as is to both branches.
            ConnectTo(GetSource());
        }
        else
        {
            DisconnectFrom(GetSource());
        }
    }

    private SurfaceBase? mSource;

    /// <summary>
    /// Represents a handle of the connector.
    /// </summary>
    protected class ConnectorHandle : LinkHandleBase
    {
        /// <summary>
        /// Instantiates the handle for the specified connector.
        /// </summary>
        public ConnectorHandle(ConnectorBase connector) : base(connector)
        {
            mConnector = connector;
        }

        private readonly ConnectorBase mConnector;
    }
}
