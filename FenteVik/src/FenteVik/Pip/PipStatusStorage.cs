/*
 * Declares a class with a parameterless constructor and a private send handler that takes no
 * action.
 */
using FenteVik.Controllers;
using FenteVik.Helper;
using Microsoft.Office.Interop.Outlook;
using System;

namespace FenteVik.Pip
{
    public class PipStatusStorage
    {
        public PipStatusStorage (){}

        private void ItemSendEventHandler(ref Boolean cancel)
        {
        }
    }
}
