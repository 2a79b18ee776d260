/*
 * Delegate signature that takes a pid string plus accept and cancel actions for the handler to
 * invoke.
 */
using System;

namespace Legacy.Wellezo.Dravalin
{
    public delegate void WellezoAuthChoiceCallback(string pid, Action accept, Action cancel);
}
