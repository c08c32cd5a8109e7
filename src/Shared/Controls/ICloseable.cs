/*
 * Lets a control ask its owner to close, passing a bool.
 */
using System;

namespace FTM.Shared.Controls
{
    public interface ICloseable
    {
        event EventHandler<bool> CloseRequest;
    }
}
