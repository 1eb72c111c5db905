/*
 * Contract for logging and error reporting, with fatal, error and debug levels, info events and
 * user identification by key-value traits.
 */
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Services
{
    public interface IExceptionService
    {
        void Fatal(string log, Exception ex);
        void Error(string log, Exception ex, bool silent = false);
        void Debug(string log);
        void Info(string activity, IDictionary<string, string> log);
        void Identify(string username, IDictionary<string, string> traits);
    }
}
