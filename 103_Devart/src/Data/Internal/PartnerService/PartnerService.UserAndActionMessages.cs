namespace Devart.Data.Internal.PartnerService {
    using System.ServiceModel;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTimestampResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class getServerTimestampResponse {

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.GetServerTimestampResult result;
        
        public getServerTimestampResponse() {
        }
        
        public getServerTimestampResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.GetServerTimestampResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getServerTimestamp", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class getServerTimestampRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        public getServerTimestampRequest() {
        }
        
        public getServerTimestampRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="setPasswordResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class setPasswordResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.SetPasswordResult result;
        
        public setPasswordResponse() {
        }
        
        public setPasswordResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.SetPasswordResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="setPassword", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class setPasswordRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public string userId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
        public string password;
        
        public setPasswordRequest() {
        }
        
        public setPasswordRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, string userId, string password) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.userId = userId;
            this.password = password;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeOwnPasswordResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class changeOwnPasswordResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.ChangeOwnPasswordResult result;
        
        public changeOwnPasswordResponse() {
        }
        
        public changeOwnPasswordResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.ChangeOwnPasswordResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="changeOwnPassword", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class changeOwnPasswordRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public string oldPassword;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
        public string newPassword;
        
        public changeOwnPasswordRequest() {
        }
        
        public changeOwnPasswordRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, string oldPassword, string newPassword) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.oldPassword = oldPassword;
            this.newPassword = newPassword;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="resetPasswordResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class resetPasswordResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.ResetPasswordResult result;
        
        public resetPasswordResponse() {
        }
        
        public resetPasswordResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.ResetPasswordResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="resetPassword", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class resetPasswordRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.EmailHeader EmailHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public string userId;
        
        public resetPasswordRequest() {
        }
        
        public resetPasswordRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.EmailHeader EmailHeader, string userId) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.EmailHeader = EmailHeader;
            this.userId = userId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUserInfoResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class getUserInfoResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.GetUserInfoResult result;
        
        public getUserInfoResponse() {
        }
        
        public getUserInfoResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.GetUserInfoResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getUserInfo", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class getUserInfoRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        public getUserInfoRequest() {
        }
        
        public getUserInfoRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendEmailMessageResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class sendEmailMessageResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.SendEmailResult[] result;
        
        public sendEmailMessageResponse() {
        }
        
        public sendEmailMessageResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.SendEmailResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendEmailMessage", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class sendEmailMessageRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ids")]
        public string[] ids;
        
        public sendEmailMessageRequest() {
        }
        
        public sendEmailMessageRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, string[] ids) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.ids = ids;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendEmailResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class sendEmailResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.SendEmailResult[] result;
        
        public sendEmailResponse() {
        }
        
        public sendEmailResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.SendEmailResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="sendEmail", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class sendEmailRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("messages")]
        public Devart.Data.Internal.PartnerService.Email[] messages;
        
        public sendEmailRequest() {
        }
        
        public sendEmailRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.Email[] messages) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.messages = messages;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="renderEmailTemplateResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class renderEmailTemplateResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.RenderEmailTemplateResult[] result;
        
        public renderEmailTemplateResponse() {
        }
        
        public renderEmailTemplateResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.RenderEmailTemplateResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="renderEmailTemplate", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class renderEmailTemplateRequest1 {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("renderRequests")]
        public Devart.Data.Internal.PartnerService.RenderEmailTemplateRequest[] renderRequests;

        public renderEmailTemplateRequest1() {
        }
        
        public renderEmailTemplateRequest1(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.RenderEmailTemplateRequest[] renderRequests) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.renderRequests = renderRequests;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="renderStoredEmailTemplateResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class renderStoredEmailTemplateResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.RenderStoredEmailTemplateResult result;
        
        public renderStoredEmailTemplateResponse() {
        }
        
        public renderStoredEmailTemplateResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.RenderStoredEmailTemplateResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="renderStoredEmailTemplate", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class renderStoredEmailTemplateRequest1 {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        public Devart.Data.Internal.PartnerService.RenderStoredEmailTemplateRequest request;
        
        public renderStoredEmailTemplateRequest1() {
        }
        
        public renderStoredEmailTemplateRequest1(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.RenderStoredEmailTemplateRequest request) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.request = request;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="performQuickActionsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class performQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.PerformQuickActionResult[] result;
        
        public performQuickActionsResponse() {
        }
        
        public performQuickActionsResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.PerformQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="performQuickActions", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class performQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.AssignmentRuleHeader AssignmentRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.MruHeader MruHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.AllowFieldTruncationHeader AllowFieldTruncationHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.DisableFeedTrackingHeader DisableFeedTrackingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.StreamingEnabledHeader StreamingEnabledHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.AllOrNoneHeader AllOrNoneHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.DebuggingHeader DebuggingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.EmailHeader EmailHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("options")]
        public Devart.Data.Internal.PartnerService.OwnerChangeOption[] OwnerChangeOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActions")]
        public Devart.Data.Internal.PartnerService.PerformQuickActionRequest[] quickActions;
        
        public performQuickActionsRequest() {
        }
        
        public performQuickActionsRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.AssignmentRuleHeader AssignmentRuleHeader, Devart.Data.Internal.PartnerService.MruHeader MruHeader, Devart.Data.Internal.PartnerService.AllowFieldTruncationHeader AllowFieldTruncationHeader, Devart.Data.Internal.PartnerService.DisableFeedTrackingHeader DisableFeedTrackingHeader, Devart.Data.Internal.PartnerService.StreamingEnabledHeader StreamingEnabledHeader, Devart.Data.Internal.PartnerService.AllOrNoneHeader AllOrNoneHeader, Devart.Data.Internal.PartnerService.DuplicateRuleHeader DuplicateRuleHeader, Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions, Devart.Data.Internal.PartnerService.DebuggingHeader DebuggingHeader, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.EmailHeader EmailHeader, Devart.Data.Internal.PartnerService.OwnerChangeOption[] OwnerChangeOptions, Devart.Data.Internal.PartnerService.PerformQuickActionRequest[] quickActions) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.AssignmentRuleHeader = AssignmentRuleHeader;
            this.MruHeader = MruHeader;
            this.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            this.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            this.StreamingEnabledHeader = StreamingEnabledHeader;
            this.AllOrNoneHeader = AllOrNoneHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.LocaleOptions = LocaleOptions;
            this.DebuggingHeader = DebuggingHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.EmailHeader = EmailHeader;
            this.OwnerChangeOptions = OwnerChangeOptions;
            this.quickActions = quickActions;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeQuickActionsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.DescribeQuickActionResult[] result;
        
        public describeQuickActionsResponse() {
        }
        
        public describeQuickActionsResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.DescribeQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeQuickActions", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.CallOptions CallOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        public Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActions")]
        public string[] quickActions;
        
        public describeQuickActionsRequest() {
        }
        
        public describeQuickActionsRequest(Devart.Data.Internal.PartnerService.SessionHeader SessionHeader, Devart.Data.Internal.PartnerService.CallOptions CallOptions, Devart.Data.Internal.PartnerService.PackageVersion[] PackageVersionHeader, Devart.Data.Internal.PartnerService.LocaleOptions LocaleOptions, string[] quickActions) {
            this.SessionHeader = SessionHeader;
            this.CallOptions = CallOptions;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.quickActions = quickActions;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeAvailableQuickActionsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
    public class describeAvailableQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public Devart.Data.Internal.PartnerService.DescribeAvailableQuickActionResult[] result;
        
        public describeAvailableQuickActionsResponse() {
        }
        
        public describeAvailableQuickActionsResponse(Devart.Data.Internal.PartnerService.LimitInfo[] LimitInfoHeader, Devart.Data.Internal.PartnerService.DescribeAvailableQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
}
