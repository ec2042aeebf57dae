// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;

namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    public class RequestSecurityToken
    {
        public EndpointAddress AppliesTo { get; set; }
    }

    [ServiceContract]
    public interface IWSTrust
    {
        /// <summary>Returns the issued token; an error comes back as a fault with its message.</summary>
        [OperationContract]
        string Issue(string userName, string password, string appliesTo);
    }

    /// <summary>
    /// Serves Issue for the configuration on the endpoints of the program's App.config.
    /// </summary>
    public class WSTrustServiceHost : ServiceHost
    {
        public WSTrustServiceHost(SecurityTokenServiceConfiguration configuration, params Uri[] baseAddresses)
            : base(new WSTrustService(configuration), baseAddresses)
        {
            this.Description.Behaviors.Add((WSTrustService)this.SingletonInstance);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WSTrustService : IWSTrust, IServiceBehavior, IErrorHandler
    {
        SecurityTokenServiceConfiguration configuration;

        public WSTrustService(SecurityTokenServiceConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Takes the credentials and address as plain arguments; WIF's WS-Trust service takes a
        /// request message and reads the user-name token from its security header.
        /// </summary>
        public string Issue(string userName, string password, string appliesTo)
        {
            UserNameSecurityToken token = new UserNameSecurityToken(userName, password);
            ClaimsPrincipal principal = new ClaimsPrincipal(
                this.configuration.SecurityTokenHandlers.Find(h => h.CanValidateToken).ValidateToken(token));
            RequestSecurityToken request = new RequestSecurityToken()
            {
                AppliesTo = appliesTo == null ? null : new EndpointAddress(appliesTo)
            };
            SecurityTokenService.SecurityTokenService service = (SecurityTokenService.SecurityTokenService)
                Activator.CreateInstance(this.configuration.SecurityTokenService, this.configuration);
            return service.Issue(principal, request);
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        /// <summary>
        /// Any exception reaches the caller as a fault that carries its message.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateReceiverFaultCode(null), error.Message), null);
        }
    }
}
