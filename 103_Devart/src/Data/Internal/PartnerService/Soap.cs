namespace Devart.Data.Internal.PartnerService {
    using System;
    using System.ServiceModel;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="urn:partner.soap.sforce.com", ConfigurationName="ServiceReference1.Soap")]
    public interface Soap {
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(LoginFault), Action="", Name="LoginFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        loginResponse login(loginRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSObjectResponse describeSObject(describeSObjectRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSObjectsResponse describeSObjects(describeSObjectsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeGlobalResponse describeGlobal(describeGlobalRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeDataCategoryGroupsResponse describeDataCategoryGroups(describeDataCategoryGroupsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeDataCategoryGroupStructuresResponse describeDataCategoryGroupStructures(describeDataCategoryGroupStructuresRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeKnowledgeSettingsResponse describeKnowledgeSettings(describeKnowledgeSettingsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeAppMenuResponse describeAppMenu(describeAppMenuRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeGlobalThemeResponse describeGlobalTheme(describeGlobalThemeRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeThemeResponse describeTheme(describeThemeRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeLayoutResponse describeLayout(describeLayoutRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSoftphoneLayoutResponse describeSoftphoneLayout(describeSoftphoneLayoutRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSearchLayoutsResponse describeSearchLayouts(describeSearchLayoutsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSearchableEntitiesResponse describeSearchableEntities(describeSearchableEntitiesRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSearchScopeOrderResponse describeSearchScopeOrder(describeSearchScopeOrderRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeCompactLayoutsResponse describeCompactLayouts(describeCompactLayoutsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describePathAssistantsResponse describePathAssistants(describePathAssistantsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeApprovalLayoutResponse describeApprovalLayout(describeApprovalLayoutRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSoqlListViewsResponse describeSoqlListViews(describeSoqlListViewsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        executeListViewResponse executeListView(executeListViewRequest1 request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeSObjectListViewsResponse describeSObjectListViews(describeSObjectListViewsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeTabsResponse describeTabs(describeTabsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeAllTabsResponse describeAllTabs(describeAllTabsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describePrimaryCompactLayoutsResponse describePrimaryCompactLayouts(describePrimaryCompactLayoutsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        createResponse create(createRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        updateResponse update(updateRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        upsertResponse upsert(upsertRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        mergeResponse merge(mergeRequest1 request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        deleteResponse delete(deleteRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        undeleteResponse undelete(undeleteRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        emptyRecycleBinResponse emptyRecycleBin(emptyRecycleBinRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        [FaultContractAttribute(typeof(MalformedQueryFault), Action="", Name="MalformedQueryFault", Namespace="urn:fault.partner.soap.sforce.com")]
        retrieveResponse retrieve(retrieveRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        processResponse process(processRequest1 request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        convertLeadResponse convertLead(convertLeadRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        logoutResponse logout(logoutRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        invalidateSessionsResponse invalidateSessions(invalidateSessionsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        getDeletedResponse getDeleted(getDeletedRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        getUpdatedResponse getUpdated(getUpdatedRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(MalformedQueryFault), Action="", Name="MalformedQueryFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidQueryLocatorFault), Action="", Name="InvalidQueryLocatorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        queryResponse query(queryRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(MalformedQueryFault), Action="", Name="MalformedQueryFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidQueryLocatorFault), Action="", Name="InvalidQueryLocatorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        queryAllResponse queryAll(queryAllRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(MalformedQueryFault), Action="", Name="MalformedQueryFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidQueryLocatorFault), Action="", Name="InvalidQueryLocatorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        queryMoreResponse queryMore(queryMoreRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(MalformedSearchFault), Action="", Name="MalformedSearchFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        searchResponse search(searchRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        getServerTimestampResponse getServerTimestamp(getServerTimestampRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidNewPasswordFault), Action="", Name="InvalidNewPasswordFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        setPasswordResponse setPassword(setPasswordRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidOldPasswordFault), Action="", Name="InvalidOldPasswordFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidNewPasswordFault), Action="", Name="InvalidNewPasswordFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        changeOwnPasswordResponse changeOwnPassword(changeOwnPasswordRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        resetPasswordResponse resetPassword(resetPasswordRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        getUserInfoResponse getUserInfo(getUserInfoRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        sendEmailMessageResponse sendEmailMessage(sendEmailMessageRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        sendEmailResponse sendEmail(sendEmailRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        renderEmailTemplateResponse renderEmailTemplate(renderEmailTemplateRequest1 request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        renderStoredEmailTemplateResponse renderStoredEmailTemplate(renderStoredEmailTemplateRequest1 request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        performQuickActionsResponse performQuickActions(performQuickActionsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeQuickActionsResponse describeQuickActions(describeQuickActionsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeAvailableQuickActionsResponse describeAvailableQuickActions(describeAvailableQuickActionsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        retrieveQuickActionTemplatesResponse retrieveQuickActionTemplates(retrieveQuickActionTemplatesRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeVisualForceResponse describeVisualForce(describeVisualForceRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(InvalidFieldFault), Action="", Name="InvalidFieldFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidSObjectFault), Action="", Name="InvalidSObjectFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        findDuplicatesResponse findDuplicates(findDuplicatesRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [FaultContractAttribute(typeof(UnexpectedErrorFault), Action="", Name="UnexpectedErrorFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [FaultContractAttribute(typeof(InvalidIdFault), Action="", Name="InvalidIdFault", Namespace="urn:fault.partner.soap.sforce.com")]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        findDuplicatesByIdsResponse findDuplicatesByIds(findDuplicatesByIdsRequest request);
        
        [ServiceKnownType(typeof(ApiFault))]
        [OperationContractAttribute(Action="", ReplyAction="*")]
        [XmlSerializerFormatAttribute(SupportFaults=true)]
        describeNounsResponse describeNouns(describeNounsRequest request);
    }
}
