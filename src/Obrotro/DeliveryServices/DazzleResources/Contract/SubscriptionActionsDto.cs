/*
 * Carries a single Url inherited from UrlTypeDto and offers two clone paths, a typed public Clone
 * and the explicit ICloneable.Clone. Each builds a new instance copying only Url, so the two must
 * change together.
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
	[Serializable]
	public class SubscriptionActionsDto : UrlTypeDto, ICloneable
	{
        #region Public Members

        public SubscriptionActionsDto Clone()
        {
            return new SubscriptionActionsDto
                       {
                           Url = Url
                       };
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return new SubscriptionActionsDto
                       {
                           Url = Url
                       };
        }

        #endregion
	}
}
