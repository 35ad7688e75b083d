/*
 * Builds a single non-critical memory alert from the events returned by
 * MemoryPerformanceBusiness.GetEventAlertsMemory. Create walks the events in list order and
 * measures the longest run of events that arrive close together. It raises the alert when there
 * are at least five events or a run of at least twelve. The alert is appended to the inherited
 * Alerts list, and that list is returned; otherwise the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Business.Alert
{
    public sealed class MemoryAlertBusiness : AlertBusiness
    {

        [Obsolete]
        protected override List<Entity.Alert> Create()
        {
            Entity.Alert _alert = null;

            List<Dictionary<string, string>> _listEventMemoryAlerts = MemoryPerformanceBusiness.GetEventAlertsMemory();

            DateTime _cDate = DateTime.Now;

            TimeSpan _ts;

            int _maxCountSeq = 0;
            int _countSeq = 0;

            foreach (Dictionary<string, string> _event in _listEventMemoryAlerts)
            {
                // The next event is expected 15 seconds after the previous one.
                _cDate = _cDate.AddSeconds(MemoryPerformanceBusiness.SampleIntervalAlert);

                // The fourth entry of each event dictionary is read as its timestamp, so this
                // depends on the dictionary's enumeration order; Convert.ToDateTime throws if that
                // value is not a date.
                _ts = Convert.ToDateTime(_event.ElementAt<KeyValuePair<string, string>>(3).Value) - _cDate;

                // Events within 15 seconds of the expected time extend the current run; a later
                // event starts a new run. The longest run, the last one included, is recorded.
                if (_ts.TotalSeconds <= MemoryPerformanceBusiness.SampleIntervalAlert)
                {
                    // For the first event both branches leave the run at 1, so the starting
                    // DateTime.Now only seeds _cDate.
                    _countSeq++;
                }
                else
                {
                    _countSeq = 1;
                }
                if (_countSeq > _maxCountSeq)
                {
                    _maxCountSeq = _countSeq;
                }


                // The next expectation is measured from the actual event time, not the expected
                // one, so late events do not push later events off schedule.
                _cDate = Convert.ToDateTime(_event.ElementAt<KeyValuePair<string, string>>(3).Value);
            }

            if (_listEventMemoryAlerts.Count >= 5 || _maxCountSeq >= 12)
            {
                _alert = new Entity.Alert();
                _alert.Id = "MemoryPerfomance";
                _alert.Title = "AlertMemoryTitle"; //Memory
                _alert.Category = "MemoryPerformance";
                _alert.Description = "";
                _alert.Type = "NonCritical";
                _alert.Module = "memoryScreen";
                _alert.Menu = "system";
                _alert.TargetPipe = null;
                _alert.Ignored = false;
                _alert.Visible = true;
                _alert.Img = "memoryAlert";

                if (_listEventMemoryAlerts.Count >= 5)
                {
                    _alert.Description = "AlertMemory5x";
                }

                if (_maxCountSeq >= 12)
                {
                    // With six events and a longest run of 12, Description becomes
                    // "AlertMemory5x,AlertMemoryInterval".
                    if (_alert.Description != "")
                        _alert.Description += ",";
                    _alert.Description += "AlertMemoryInterval";
                }

                Alerts.Add(_alert);

                return Alerts;
            }

            // The result is null, not an empty list, when neither threshold is met.
            return null;
        }

    }
}
