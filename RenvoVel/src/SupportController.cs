/*
 * Gives out warranty and product registration information by creating a new business object on
 * every call and returning what it produces. The constructor and each method are marked with
 * LogAspect.
 */
using System;
using Entity;
using Business;
using Business.Aspect;

namespace RenvoVel
{
    public class SupportController
    {
        [LogAspect]
        public SupportController()
        {
        }

        /// <summary>
        /// Gets the warranty information.
        /// </summary>
        [LogAspect]
        public WarrantyInfo GetWarrantyInfo(String isRefresh)
        {
            WarrantyBusiness warranty = new WarrantyBusiness();

            // Convert.ToBoolean accepts "True" or "False" in any case and turns null into false;
            // any other text throws FormatException.
            return warranty.GetInformation(Convert.ToBoolean(isRefresh));
        }

        /// <summary>
        /// Gets the product registration information.
        /// </summary>
        [LogAspect]
        public ProductRegistrationInfo GetProductRegistrationInfo()
        {
            ProductRegistrationBusiness productRegistration = new ProductRegistrationBusiness();
            return productRegistration.GetInformation();
        }
        [LogAspect]
        public ProductRegistrationInfo GetProductRegistrationInfoForced()
        {
            ProductRegistrationBusiness productRegistration = new ProductRegistrationBusiness();
            // This is the only difference from the non-forced method, and the flag must be set
            // before GetInformation runs.
            productRegistration.forced = true;
            return productRegistration.GetInformation();
        }
    }
}
