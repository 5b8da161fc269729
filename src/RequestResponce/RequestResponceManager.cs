using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using System;
using System.Timers;
using Torrimex.Toolkit.DisposableBase;
using Torrimex.Navsuite.EventMediatorPublishableEvents;

namespace Torrimex.Navsuite.SharedLocalModules.RequestResponce
{
    /// <summary>
    /// Sends a request to the other instances of the application and waits for their responce
    /// </summary>
    public class RequestResponceManager : DisposableBase, IRequestResponce
    {
        protected Type _TargetType = null;
        /// <summary>
        /// Interface for the request
        /// </summary>
        public Type TargetType
        {
            get
            {
                return _TargetType;
            }
            set
            {
                _TargetType = value;
            }
        }

        /// <summary>
        /// These flags are read and written only under the lock on _WaitForResponse.
        /// </summary>
        protected bool _RequestSent = false;
        protected bool _ResponseReceived = false;
        protected bool _TimeOut = false;

        /// <summary>
        /// Sets the time interval between request and responce in ms
        /// </summary>
        protected int _TimeIntervalToWaitForResponse = 10000;


        /// <summary>
        /// Also the lock object for all request state.
        /// </summary>
        [Disposable]
        protected System.Timers.Timer _WaitForResponse = new System.Timers.Timer();
        
        protected string _RequestStr = String.Empty;
      
        /// <summary>
        /// Constructor
        /// </summary>
        public RequestResponceManager():this(null)
        {
           
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target"> RequestOwner </param>
        public RequestResponceManager(System.Type target):this (target, 10000)
        {
           
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target"> RequestOwner </param>
        /// <param name="intervalToWait"> timeInterval between request and responce in ms </param>
        public RequestResponceManager(System.Type target, int intervalToWait)
        {
            _TargetType = target;
            _TimeIntervalToWaitForResponse = intervalToWait;
            _WaitForResponse.Interval = _TimeIntervalToWaitForResponse;
            _WaitForResponse.Elapsed += new ElapsedEventHandler(_WaitForResponse_Elapsed);
            // The subscription lasts until Dispose unsubscribes.
            EventMediatorFacade.Subscribe(this);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Stopping here prevents a repeat firing. Clearing
        /// _RequestSent makes a later response be ignored.
        /// </summary>
        private void _WaitForResponse_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_WaitForResponse)
            {
                _WaitForResponse.Stop();
                _TimeOut = true;
                _ResponseReceived = false;
                _RequestSent = false;
                EventMediatorFacade.Publish(new LocalMultipleInstancesResponseEventArgs(_TargetType, _ResponseReceived, _TimeOut, _RequestStr));
            }
            
        }
        /// <summary>
        /// Disposer 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            EventMediatorFacade.Unsubscribe(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// At this level there is no condition to send a responce, so no instance responds
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckConditionToSendResponce()
        {
            // The base class never answers, so a request to it can only time out.
            return false;
        }

        /// <summary>
        /// Responce is received only if this was a request owner
        /// </summary>
        /// <param name="target"> Type of the objects who sent the responce </param>
        [EventHandler(typeof(MultipleInstancesResponseEventArgs))]
        protected virtual void ResponceReceivedHandler(System.Type target)
        {
            lock (_WaitForResponse)
            {
                // Only a pending request for the same type accepts a response.
                if (!_RequestSent)
                    return;
                if (target != _TargetType)
                    return;
                _WaitForResponse.Stop();
                _TimeOut = false;
                _ResponseReceived = true;
                _RequestSent = false;
                EventMediatorFacade.Publish(new LocalMultipleInstancesResponseEventArgs(_TargetType, _ResponseReceived, _TimeOut, _RequestStr));
            }
        }
        
        /// <summary>
        /// Can be owerriten in the sons if there si need to preprocess the request
        /// </summary>
        /// <param name="request"> request from the handlers from the same app </param>
        public virtual void Request(string request)
        {
            lock (_WaitForResponse)
            {

                // A request with no target type, or one made while another is pending, is dropped,
                // and its string is not kept.
                if (_TargetType == null)
                    return;
                if (_RequestSent) return;
                _RequestSent = true;
                _ResponseReceived = false;
                _TimeOut = false;
                _RequestStr = request;
                // The timer is started before publishing, so a response delivered during Publish
                // can still stop it.
                _WaitForResponse.Start();
                EventMediatorFacade.Publish(new MultipleInstancesRequestEventArgs(_TargetType));
            }
        }

        /// <summary>
        /// Can be owerriten in the sons
        /// </summary>
        /// <param name="target"> Type of the objects who sent the request </param>
        [EventHandler(typeof(MultipleInstancesRequestEventArgs))]
        public virtual void Responce(System.Type target)
        {
            lock (_WaitForResponse)
            {
                // An instance with its own request pending does not answer, so the requester never
                // answers itself.
                if (_RequestSent) return;
                if (!target.Equals(_TargetType))
                    return;
                if (!CheckConditionToSendResponce())
                    return;
                EventMediatorFacade.Publish(new MultipleInstancesResponseEventArgs(_TargetType));
            }
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public RequestResponceStatusEnum Status
        {
            get
            {
                // Busy is never returned; only Idle or RequestSent.
                return (_RequestSent ? RequestResponceStatusEnum.RequestSent : RequestResponceStatusEnum.Idle);
            }
        }
        
    }
    
}
