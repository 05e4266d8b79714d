using System;

namespace Abstractions
{
    /// <summary>
    /// An item with an active flag and two values, each of which tells its changes.
    /// </summary>
    public interface IAnimatable
    {
        bool GetEnabled();

        double GetUnsetFirstValue();

        double GetUnsetSecondValue();

        bool GetActive();

        void SetActive(bool value);

        double GetFirstValue();

        void SetFirstValue(double value);

        double GetSecondValue();

        void SetSecondValue(double value);

        void AddActiveChangedHandler(EventHandler handler);

        void RemoveActiveChangedHandler(EventHandler handler);

        void AddFirstValueChangedHandler(EventHandler handler);

        void RemoveFirstValueChangedHandler(EventHandler handler);

        void AddSecondValueChangedHandler(EventHandler handler);

        void RemoveSecondValueChangedHandler(EventHandler handler);
    }
}
