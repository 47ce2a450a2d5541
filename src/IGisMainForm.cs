/*
 * Disposable main form, initialized with the MEF manager.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace GisCore
{
    public interface IGisMainForm : IDisposable
    {
        void Init(IMEFManager mefManager);
    }
}
