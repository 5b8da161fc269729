/*
 * Specializes the request-response manager for RadarSpokeHandler. It adds a wait time configurable
 * through app settings and a local shortcut when more than one PPI is counted.
 */
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorPublishableEvents;
using System.Configuration;

namespace Torrimex.Navsuite.SharedLocalModules.RequestResponce
{
    public class RadarMultipleInstancesManager : RequestResponceManager
    {
        public RadarMultipleInstancesManager():base(typeof(RadarSpokeHandler))
        {
            // A missing or non-numeric setting leaves temp at 0, which keeps the base 10000 ms
            // wait. A negative value changes the field but not the timer interval. For example,
            // "3000" sets both to 3000 ms.
            int temp;
            int.TryParse(ConfigurationManager.AppSettings["RadarMultyClientsRequestTimeoutPeriod"], out temp);
            if (temp != 0)
                _TimeIntervalToWaitForResponse = temp;
            if (temp > 0)
                _WaitForResponse.Interval = _TimeIntervalToWaitForResponse;
        }

        protected override bool CheckConditionToSendResponce()
        {
            return SharedModuleManager.RadarSpokeHandler.CountPPIs > 0;
        }
        
        public override void Request(string request)
        {
            // With more than one PPI, success is published immediately, without asking other
            // instances or starting the timer.
            if (SharedModuleManager.RadarSpokeHandler.CountPPIs > 1)
            {
                _RequestStr = request;
                _ResponseReceived = true;
                _TimeOut = false;
                EventMediatorFacade.Publish(new LocalMultipleInstancesResponseEventArgs(_TargetType, _ResponseReceived, _TimeOut, _RequestStr));
            }
            else
            {
                base.Request(request);
            }
            
        }
    }

}
