/*
 * Declares a stores window that can be opened, brought forward and refreshed (alone or together
 * with activation), reports IsOpen, and raises Closed when it closes.
 */
using System;

namespace Dazzle.AppMonitor.Helper.StoresUi
{
    internal interface IStoresUi
    {
        bool IsOpen { get; }

        void Open();

        void Activate();

        void ActivateAndRefresh();

        void Refresh();

        event Action Closed;
    }
}
