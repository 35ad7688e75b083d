using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;

namespace Business
{
    /// <summary>
    /// The fingerprint reader and its software. Only Edge and ThinkPad machines have the software
    /// that goes with their sensor; elsewhere, or with no sensor, there is no reader to offer.
    /// </summary>
    public class FingerPrintBusiness : Business<FingerprintInfo, IFingerPrintData>
    {
        public FingerPrintBusiness()
        {
            bk = new FingerPrintData();
        }

        public FingerPrintBusiness(IFingerPrintData data) : base(data) { }

        public override FingerprintInfo GetInformation()
        {
            FingerPrintSensorEnum sensor = bk.GetSensor();
            bool validity = sensor == FingerPrintSensorEnum.Validity;
            FingerprintInfo info = null;
            // An Edge is also a ThinkPad, so it is checked first.
            if (sensor != FingerPrintSensorEnum.No_Sensor && bk.IsEdge())
                info = validity ? bk.GetFingerPrintForEdgeValidity() : bk.GetFingerPrintSoftwarePathForEdgeAuthentec();
            else if (sensor != FingerPrintSensorEnum.No_Sensor && bk.IsThinkPad())
                info = validity ? bk.GetFingerPrintSoftwarePathForThinkValidity() : bk.GetFingerPrintForThinkAuthentec();

            if (info == null)
                return new FingerprintInfo();
            info.HasFingerprint = true;
            return info;
        }
    }
}
