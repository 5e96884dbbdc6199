/*
 * Lists timer kinds. JoinInvitation is the only one.
 */
using RES;
using RES.Models;
using System.Timers;
using vc_cli;

namespace ConciergeApp.Utility
{
    enum TimerType
    {
        JoinInvitation
    }
}
