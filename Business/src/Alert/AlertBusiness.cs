/*
 * Base for alert producers: the constructor creates an empty Alerts list and then calls the
 * subclass's Create, whose returned list it ignores, so Create has to fill Alerts itself.
 */
using System.Collections.Generic;
using Entity;
using Util;
using Business.DataAccess;
using System.Management;

namespace Business.Alert
{
    public abstract class AlertBusiness
    {
        private List<Entity.Alert> alerts;

        protected abstract List<Entity.Alert> Create();

        public List<Entity.Alert> Alerts
        {
            get { return alerts; }
            set { alerts = value; }
        }

        public AlertBusiness()
        {
            alerts = new List<Entity.Alert>();

            Create();
        }

        protected bool CompareKey(string key, string value)
        {
            return Util.Util.GetValue(key) == value;
        }
    }
}
