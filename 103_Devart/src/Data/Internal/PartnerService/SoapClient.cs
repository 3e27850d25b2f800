namespace Devart.Data.Internal.PartnerService {
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SoapClient : System.ServiceModel.ClientBase<Soap>, Soap {
        
        public SoapClient() {
        }
        
        public SoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        loginResponse Soap.login(loginRequest request) {
            return base.Channel.login(request);
        }
        
        public LoginResult login(LoginScopeHeader LoginScopeHeader, CallOptions CallOptions, string username, string password) {
            loginRequest inValue = new loginRequest();
            inValue.LoginScopeHeader = LoginScopeHeader;
            inValue.CallOptions = CallOptions;
            inValue.username = username;
            inValue.password = password;
            loginResponse retVal = ((Soap)(this)).login(inValue);
            return retVal.result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSObjectResponse Soap.describeSObject(describeSObjectRequest request) {
            return base.Channel.describeSObject(request);
        }
        
        public LimitInfo[] describeSObject(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string sObjectType, out DescribeSObjectResult result) {
            describeSObjectRequest inValue = new describeSObjectRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.sObjectType = sObjectType;
            describeSObjectResponse retVal = ((Soap)(this)).describeSObject(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSObjectsResponse Soap.describeSObjects(describeSObjectsRequest request) {
            return base.Channel.describeSObjects(request);
        }
        
        public LimitInfo[] describeSObjects(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] sObjectType, out DescribeSObjectResult[] result) {
            describeSObjectsRequest inValue = new describeSObjectsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.sObjectType = sObjectType;
            describeSObjectsResponse retVal = ((Soap)(this)).describeSObjects(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeGlobalResponse Soap.describeGlobal(describeGlobalRequest request) {
            return base.Channel.describeGlobal(request);
        }
        
        public LimitInfo[] describeGlobal(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeGlobalResult result) {
            describeGlobalRequest inValue = new describeGlobalRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeGlobalResponse retVal = ((Soap)(this)).describeGlobal(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeDataCategoryGroupsResponse Soap.describeDataCategoryGroups(describeDataCategoryGroupsRequest request) {
            return base.Channel.describeDataCategoryGroups(request);
        }
        
        public LimitInfo[] describeDataCategoryGroups(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] sObjectType, out DescribeDataCategoryGroupResult[] result) {
            describeDataCategoryGroupsRequest inValue = new describeDataCategoryGroupsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.sObjectType = sObjectType;
            describeDataCategoryGroupsResponse retVal = ((Soap)(this)).describeDataCategoryGroups(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeDataCategoryGroupStructuresResponse Soap.describeDataCategoryGroupStructures(describeDataCategoryGroupStructuresRequest request) {
            return base.Channel.describeDataCategoryGroupStructures(request);
        }
        
        public LimitInfo[] describeDataCategoryGroupStructures(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, DataCategoryGroupSobjectTypePair[] pairs, bool topCategoriesOnly, out DescribeDataCategoryGroupStructureResult[] result) {
            describeDataCategoryGroupStructuresRequest inValue = new describeDataCategoryGroupStructuresRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.pairs = pairs;
            inValue.topCategoriesOnly = topCategoriesOnly;
            describeDataCategoryGroupStructuresResponse retVal = ((Soap)(this)).describeDataCategoryGroupStructures(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeKnowledgeSettingsResponse Soap.describeKnowledgeSettings(describeKnowledgeSettingsRequest request) {
            return base.Channel.describeKnowledgeSettings(request);
        }

        public LimitInfo[] describeKnowledgeSettings(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, out KnowledgeSettings result)
        {
            describeKnowledgeSettingsRequest inValue = new describeKnowledgeSettingsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            describeKnowledgeSettingsResponse retVal = ((Soap)(this)).describeKnowledgeSettings(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeAppMenuResponse Soap.describeAppMenu(describeAppMenuRequest request) {
            return base.Channel.describeAppMenu(request);
        }
        
        public LimitInfo[] describeAppMenu(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, AppMenuType appMenuType, string networkId, out DescribeAppMenuItem[] result) {
            describeAppMenuRequest inValue = new describeAppMenuRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.appMenuType = appMenuType;
            inValue.networkId = networkId;
            describeAppMenuResponse retVal = ((Soap)(this)).describeAppMenu(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeGlobalThemeResponse Soap.describeGlobalTheme(describeGlobalThemeRequest request) {
            return base.Channel.describeGlobalTheme(request);
        }
        
        public LimitInfo[] describeGlobalTheme(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeGlobalTheme result) {
            describeGlobalThemeRequest inValue = new describeGlobalThemeRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeGlobalThemeResponse retVal = ((Soap)(this)).describeGlobalTheme(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeThemeResponse Soap.describeTheme(describeThemeRequest request) {
            return base.Channel.describeTheme(request);
        }
        
        public LimitInfo[] describeTheme(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string[] sobjectType, out DescribeThemeItem[] result) {
            describeThemeRequest inValue = new describeThemeRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sobjectType = sobjectType;
            describeThemeResponse retVal = ((Soap)(this)).describeTheme(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeLayoutResponse Soap.describeLayout(describeLayoutRequest request) {
            return base.Channel.describeLayout(request);
        }
        
        public LimitInfo[] describeLayout(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string layoutName, string[] recordTypeIds, out DescribeLayoutResult result) {
            describeLayoutRequest inValue = new describeLayoutRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            inValue.layoutName = layoutName;
            inValue.recordTypeIds = recordTypeIds;
            describeLayoutResponse retVal = ((Soap)(this)).describeLayout(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSoftphoneLayoutResponse Soap.describeSoftphoneLayout(describeSoftphoneLayoutRequest request) {
            return base.Channel.describeSoftphoneLayout(request);
        }
        
        public LimitInfo[] describeSoftphoneLayout(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeSoftphoneLayoutResult result) {
            describeSoftphoneLayoutRequest inValue = new describeSoftphoneLayoutRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeSoftphoneLayoutResponse retVal = ((Soap)(this)).describeSoftphoneLayout(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSearchLayoutsResponse Soap.describeSearchLayouts(describeSearchLayoutsRequest request) {
            return base.Channel.describeSearchLayouts(request);
        }
        
        public LimitInfo[] describeSearchLayouts(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string[] sObjectType, out DescribeSearchLayoutResult[] result) {
            describeSearchLayoutsRequest inValue = new describeSearchLayoutsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            describeSearchLayoutsResponse retVal = ((Soap)(this)).describeSearchLayouts(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSearchableEntitiesResponse Soap.describeSearchableEntities(describeSearchableEntitiesRequest request) {
            return base.Channel.describeSearchableEntities(request);
        }
        
        public LimitInfo[] describeSearchableEntities(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, bool includeOnlyEntitiesWithTabs, out DescribeSearchableEntityResult[] result) {
            describeSearchableEntitiesRequest inValue = new describeSearchableEntitiesRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.includeOnlyEntitiesWithTabs = includeOnlyEntitiesWithTabs;
            describeSearchableEntitiesResponse retVal = ((Soap)(this)).describeSearchableEntities(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSearchScopeOrderResponse Soap.describeSearchScopeOrder(describeSearchScopeOrderRequest request) {
            return base.Channel.describeSearchScopeOrder(request);
        }
        
        public LimitInfo[] describeSearchScopeOrder(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeSearchScopeOrderResult[] result) {
            describeSearchScopeOrderRequest inValue = new describeSearchScopeOrderRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeSearchScopeOrderResponse retVal = ((Soap)(this)).describeSearchScopeOrder(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeCompactLayoutsResponse Soap.describeCompactLayouts(describeCompactLayoutsRequest request) {
            return base.Channel.describeCompactLayouts(request);
        }
        
        public LimitInfo[] describeCompactLayouts(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string[] recordTypeIds, out DescribeCompactLayoutsResult result) {
            describeCompactLayoutsRequest inValue = new describeCompactLayoutsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            inValue.recordTypeIds = recordTypeIds;
            describeCompactLayoutsResponse retVal = ((Soap)(this)).describeCompactLayouts(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describePathAssistantsResponse Soap.describePathAssistants(describePathAssistantsRequest request) {
            return base.Channel.describePathAssistants(request);
        }
        
        public LimitInfo[] describePathAssistants(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string picklistValue, string[] recordTypeIds, out DescribePathAssistant[] result) {
            describePathAssistantsRequest inValue = new describePathAssistantsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            inValue.picklistValue = picklistValue;
            inValue.recordTypeIds = recordTypeIds;
            describePathAssistantsResponse retVal = ((Soap)(this)).describePathAssistants(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeApprovalLayoutResponse Soap.describeApprovalLayout(describeApprovalLayoutRequest request) {
            return base.Channel.describeApprovalLayout(request);
        }
        
        public LimitInfo[] describeApprovalLayout(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string[] approvalProcessNames, out DescribeApprovalLayout[] result) {
            describeApprovalLayoutRequest inValue = new describeApprovalLayoutRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            inValue.approvalProcessNames = approvalProcessNames;
            describeApprovalLayoutResponse retVal = ((Soap)(this)).describeApprovalLayout(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSoqlListViewsResponse Soap.describeSoqlListViews(describeSoqlListViewsRequest request) {
            return base.Channel.describeSoqlListViews(request);
        }
        
        public LimitInfo[] describeSoqlListViews(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, DescribeSoqlListViewParams[] request, out DescribeSoqlListView[] result) {
            describeSoqlListViewsRequest inValue = new describeSoqlListViewsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.request = request;
            describeSoqlListViewsResponse retVal = ((Soap)(this)).describeSoqlListViews(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        executeListViewResponse Soap.executeListView(executeListViewRequest1 request) {
            return base.Channel.executeListView(request);
        }
        
        public LimitInfo[] executeListView(SessionHeader SessionHeader, CallOptions CallOptions, MruHeader MruHeader, ExecuteListViewRequest request, out ExecuteListViewResult result) {
            executeListViewRequest1 inValue = new executeListViewRequest1();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.MruHeader = MruHeader;
            inValue.request = request;
            executeListViewResponse retVal = ((Soap)(this)).executeListView(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeSObjectListViewsResponse Soap.describeSObjectListViews(describeSObjectListViewsRequest request) {
            return base.Channel.describeSObjectListViews(request);
        }
        
        public LimitInfo[] describeSObjectListViews(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, bool recentsOnly, listViewIsSoqlCompatible isSoqlCompatible, int limit, int offset, out DescribeSoqlListView[] result) {
            describeSObjectListViewsRequest inValue = new describeSObjectListViewsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectType = sObjectType;
            inValue.recentsOnly = recentsOnly;
            inValue.isSoqlCompatible = isSoqlCompatible;
            inValue.limit = limit;
            inValue.offset = offset;
            describeSObjectListViewsResponse retVal = ((Soap)(this)).describeSObjectListViews(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeTabsResponse Soap.describeTabs(describeTabsRequest request) {
            return base.Channel.describeTabs(request);
        }
        
        public LimitInfo[] describeTabs(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeTabSetResult[] result) {
            describeTabsRequest inValue = new describeTabsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeTabsResponse retVal = ((Soap)(this)).describeTabs(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeAllTabsResponse Soap.describeAllTabs(describeAllTabsRequest request) {
            return base.Channel.describeAllTabs(request);
        }
        
        public LimitInfo[] describeAllTabs(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, out DescribeTab[] result) {
            describeAllTabsRequest inValue = new describeAllTabsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            describeAllTabsResponse retVal = ((Soap)(this)).describeAllTabs(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describePrimaryCompactLayoutsResponse Soap.describePrimaryCompactLayouts(describePrimaryCompactLayoutsRequest request) {
            return base.Channel.describePrimaryCompactLayouts(request);
        }
        
        public LimitInfo[] describePrimaryCompactLayouts(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string[] sObjectTypes, out DescribeCompactLayout[] result) {
            describePrimaryCompactLayoutsRequest inValue = new describePrimaryCompactLayoutsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.sObjectTypes = sObjectTypes;
            describePrimaryCompactLayoutsResponse retVal = ((Soap)(this)).describePrimaryCompactLayouts(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createResponse Soap.create(createRequest request) {
            return base.Channel.create(request);
        }

        public DebuggingInfo create(SessionHeader SessionHeader, CallOptions CallOptions, AssignmentRuleHeader AssignmentRuleHeader, MruHeader MruHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, EmailHeader EmailHeader, sObject[] sObjects, out LimitInfo[] LimitInfoHeader, out SaveResult[] result)
        {
            createRequest inValue = new createRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AssignmentRuleHeader = AssignmentRuleHeader;
            inValue.MruHeader = MruHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.sObjects = sObjects;
            createResponse retVal = ((Soap)(this)).create(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        updateResponse Soap.update(updateRequest request) {
            return base.Channel.update(request);
        }
        
        public DebuggingInfo update(SessionHeader SessionHeader, CallOptions CallOptions, AssignmentRuleHeader AssignmentRuleHeader, MruHeader MruHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, EmailHeader EmailHeader, OwnerChangeOption[] OwnerChangeOptions, sObject[] sObjects, out LimitInfo[] LimitInfoHeader, out SaveResult[] result) {
            updateRequest inValue = new updateRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AssignmentRuleHeader = AssignmentRuleHeader;
            inValue.MruHeader = MruHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.OwnerChangeOptions = OwnerChangeOptions;
            inValue.sObjects = sObjects;
            updateResponse retVal = ((Soap)(this)).update(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        upsertResponse Soap.upsert(upsertRequest request) {
            return base.Channel.upsert(request);
        }
        
        public DebuggingInfo upsert(SessionHeader SessionHeader, CallOptions CallOptions, AssignmentRuleHeader AssignmentRuleHeader, MruHeader MruHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, EmailHeader EmailHeader, OwnerChangeOption[] OwnerChangeOptions, string externalIDFieldName, sObject[] sObjects, out LimitInfo[] LimitInfoHeader, out UpsertResult[] result) {
            upsertRequest inValue = new upsertRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AssignmentRuleHeader = AssignmentRuleHeader;
            inValue.MruHeader = MruHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.OwnerChangeOptions = OwnerChangeOptions;
            inValue.externalIDFieldName = externalIDFieldName;
            inValue.sObjects = sObjects;
            upsertResponse retVal = ((Soap)(this)).upsert(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        mergeResponse Soap.merge(mergeRequest1 request) {
            return base.Channel.merge(request);
        }
        
        public DebuggingInfo merge(SessionHeader SessionHeader, CallOptions CallOptions, AssignmentRuleHeader AssignmentRuleHeader, MruHeader MruHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, EmailHeader EmailHeader, MergeRequest[] request, out LimitInfo[] LimitInfoHeader, out MergeResult[] result) {
            mergeRequest1 inValue = new mergeRequest1();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AssignmentRuleHeader = AssignmentRuleHeader;
            inValue.MruHeader = MruHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.request = request;
            mergeResponse retVal = ((Soap)(this)).merge(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteResponse Soap.delete(deleteRequest request) {
            return base.Channel.delete(request);
        }
        
        public DebuggingInfo delete(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, UserTerritoryDeleteHeader UserTerritoryDeleteHeader, EmailHeader EmailHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, string[] ids, out LimitInfo[] LimitInfoHeader, out DeleteResult[] result) {
            deleteRequest inValue = new deleteRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.UserTerritoryDeleteHeader = UserTerritoryDeleteHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.ids = ids;
            deleteResponse retVal = ((Soap)(this)).delete(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        undeleteResponse Soap.undelete(undeleteRequest request) {
            return base.Channel.undelete(request);
        }
        
        public DebuggingInfo undelete(SessionHeader SessionHeader, CallOptions CallOptions, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, string[] ids, out LimitInfo[] LimitInfoHeader, out UndeleteResult[] result) {
            undeleteRequest inValue = new undeleteRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.ids = ids;
            undeleteResponse retVal = ((Soap)(this)).undelete(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        emptyRecycleBinResponse Soap.emptyRecycleBin(emptyRecycleBinRequest request) {
            return base.Channel.emptyRecycleBin(request);
        }
        
        public LimitInfo[] emptyRecycleBin(SessionHeader SessionHeader, CallOptions CallOptions, string[] ids, out EmptyRecycleBinResult[] result) {
            emptyRecycleBinRequest inValue = new emptyRecycleBinRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.ids = ids;
            emptyRecycleBinResponse retVal = ((Soap)(this)).emptyRecycleBin(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        retrieveResponse Soap.retrieve(retrieveRequest request) {
            return base.Channel.retrieve(request);
        }
        
        public LimitInfo[] retrieve(SessionHeader SessionHeader, CallOptions CallOptions, QueryOptions QueryOptions, MruHeader MruHeader, PackageVersion[] PackageVersionHeader, string fieldList, string sObjectType, string[] ids, out sObject[] result) {
            retrieveRequest inValue = new retrieveRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.QueryOptions = QueryOptions;
            inValue.MruHeader = MruHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.fieldList = fieldList;
            inValue.sObjectType = sObjectType;
            inValue.ids = ids;
            retrieveResponse retVal = ((Soap)(this)).retrieve(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        processResponse Soap.process(processRequest1 request) {
            return base.Channel.process(request);
        }
        
        public DebuggingInfo process(SessionHeader SessionHeader, CallOptions CallOptions, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, ProcessRequest[] actions, out LimitInfo[] LimitInfoHeader, out ProcessResult[] result) {
            processRequest1 inValue = new processRequest1();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.actions = actions;
            processResponse retVal = ((Soap)(this)).process(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        convertLeadResponse Soap.convertLead(convertLeadRequest request) {
            return base.Channel.convertLead(request);
        }
        
        public DebuggingInfo convertLead(SessionHeader SessionHeader, CallOptions CallOptions, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, LeadConvert[] leadConverts, out LimitInfo[] LimitInfoHeader, out LeadConvertResult[] result) {
            convertLeadRequest inValue = new convertLeadRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.leadConverts = leadConverts;
            convertLeadResponse retVal = ((Soap)(this)).convertLead(inValue);
            LimitInfoHeader = retVal.LimitInfoHeader;
            result = retVal.result;
            return retVal.DebuggingInfo;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        logoutResponse Soap.logout(logoutRequest request) {
            return base.Channel.logout(request);
        }
        
        public LimitInfo[] logout(SessionHeader SessionHeader, CallOptions CallOptions) {
            logoutRequest inValue = new logoutRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            logoutResponse retVal = ((Soap)(this)).logout(inValue);
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        invalidateSessionsResponse Soap.invalidateSessions(invalidateSessionsRequest request) {
            return base.Channel.invalidateSessions(request);
        }
        
        public LimitInfo[] invalidateSessions(SessionHeader SessionHeader, CallOptions CallOptions, string[] sessionIds, out InvalidateSessionsResult[] result) {
            invalidateSessionsRequest inValue = new invalidateSessionsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.sessionIds = sessionIds;
            invalidateSessionsResponse retVal = ((Soap)(this)).invalidateSessions(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getDeletedResponse Soap.getDeleted(getDeletedRequest request) {
            return base.Channel.getDeleted(request);
        }
        
        public LimitInfo[] getDeleted(SessionHeader SessionHeader, CallOptions CallOptions, string sObjectType, System.DateTime startDate, System.DateTime endDate, out GetDeletedResult result) {
            getDeletedRequest inValue = new getDeletedRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.sObjectType = sObjectType;
            inValue.startDate = startDate;
            inValue.endDate = endDate;
            getDeletedResponse retVal = ((Soap)(this)).getDeleted(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUpdatedResponse Soap.getUpdated(getUpdatedRequest request) {
            return base.Channel.getUpdated(request);
        }
        
        public LimitInfo[] getUpdated(SessionHeader SessionHeader, CallOptions CallOptions, string sObjectType, System.DateTime startDate, System.DateTime endDate, out GetUpdatedResult result) {
            getUpdatedRequest inValue = new getUpdatedRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.sObjectType = sObjectType;
            inValue.startDate = startDate;
            inValue.endDate = endDate;
            getUpdatedResponse retVal = ((Soap)(this)).getUpdated(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        queryResponse Soap.query(queryRequest request) {
            return base.Channel.query(request);
        }
        
        public LimitInfo[] query(SessionHeader SessionHeader, CallOptions CallOptions, QueryOptions QueryOptions, MruHeader MruHeader, PackageVersion[] PackageVersionHeader, string queryString, out QueryResult result) {
            queryRequest inValue = new queryRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.QueryOptions = QueryOptions;
            inValue.MruHeader = MruHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.queryString = queryString;
            queryResponse retVal = ((Soap)(this)).query(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        queryAllResponse Soap.queryAll(queryAllRequest request) {
            return base.Channel.queryAll(request);
        }
        
        public LimitInfo[] queryAll(SessionHeader SessionHeader, CallOptions CallOptions, QueryOptions QueryOptions, string queryString, out QueryResult result) {
            queryAllRequest inValue = new queryAllRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.QueryOptions = QueryOptions;
            inValue.queryString = queryString;
            queryAllResponse retVal = ((Soap)(this)).queryAll(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        queryMoreResponse Soap.queryMore(queryMoreRequest request) {
            return base.Channel.queryMore(request);
        }
        
        public LimitInfo[] queryMore(SessionHeader SessionHeader, CallOptions CallOptions, QueryOptions QueryOptions, string queryLocator, out QueryResult result) {
            queryMoreRequest inValue = new queryMoreRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.QueryOptions = QueryOptions;
            inValue.queryLocator = queryLocator;
            queryMoreResponse retVal = ((Soap)(this)).queryMore(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        searchResponse Soap.search(searchRequest request) {
            return base.Channel.search(request);
        }
        
        public LimitInfo[] search(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string searchString, out SearchResult result) {
            searchRequest inValue = new searchRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.searchString = searchString;
            searchResponse retVal = ((Soap)(this)).search(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getServerTimestampResponse Soap.getServerTimestamp(getServerTimestampRequest request) {
            return base.Channel.getServerTimestamp(request);
        }
        
        public LimitInfo[] getServerTimestamp(SessionHeader SessionHeader, CallOptions CallOptions, out GetServerTimestampResult result) {
            getServerTimestampRequest inValue = new getServerTimestampRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            getServerTimestampResponse retVal = ((Soap)(this)).getServerTimestamp(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setPasswordResponse Soap.setPassword(setPasswordRequest request) {
            return base.Channel.setPassword(request);
        }
        
        public LimitInfo[] setPassword(SessionHeader SessionHeader, CallOptions CallOptions, string userId, string password, out SetPasswordResult result) {
            setPasswordRequest inValue = new setPasswordRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.userId = userId;
            inValue.password = password;
            setPasswordResponse retVal = ((Soap)(this)).setPassword(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeOwnPasswordResponse Soap.changeOwnPassword(changeOwnPasswordRequest request) {
            return base.Channel.changeOwnPassword(request);
        }
        
        public LimitInfo[] changeOwnPassword(SessionHeader SessionHeader, CallOptions CallOptions, string oldPassword, string newPassword, out ChangeOwnPasswordResult result) {
            changeOwnPasswordRequest inValue = new changeOwnPasswordRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.oldPassword = oldPassword;
            inValue.newPassword = newPassword;
            changeOwnPasswordResponse retVal = ((Soap)(this)).changeOwnPassword(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resetPasswordResponse Soap.resetPassword(resetPasswordRequest request) {
            return base.Channel.resetPassword(request);
        }
        
        public LimitInfo[] resetPassword(SessionHeader SessionHeader, CallOptions CallOptions, EmailHeader EmailHeader, string userId, out ResetPasswordResult result) {
            resetPasswordRequest inValue = new resetPasswordRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.EmailHeader = EmailHeader;
            inValue.userId = userId;
            resetPasswordResponse retVal = ((Soap)(this)).resetPassword(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUserInfoResponse Soap.getUserInfo(getUserInfoRequest request) {
            return base.Channel.getUserInfo(request);
        }
        
        public LimitInfo[] getUserInfo(SessionHeader SessionHeader, CallOptions CallOptions, out GetUserInfoResult result) {
            getUserInfoRequest inValue = new getUserInfoRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            getUserInfoResponse retVal = ((Soap)(this)).getUserInfo(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendEmailMessageResponse Soap.sendEmailMessage(sendEmailMessageRequest request) {
            return base.Channel.sendEmailMessage(request);
        }
        
        public LimitInfo[] sendEmailMessage(SessionHeader SessionHeader, CallOptions CallOptions, string[] ids, out SendEmailResult[] result) {
            sendEmailMessageRequest inValue = new sendEmailMessageRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.ids = ids;
            sendEmailMessageResponse retVal = ((Soap)(this)).sendEmailMessage(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        sendEmailResponse Soap.sendEmail(sendEmailRequest request) {
            return base.Channel.sendEmail(request);
        }
        
        public LimitInfo[] sendEmail(SessionHeader SessionHeader, CallOptions CallOptions, Email[] messages, out SendEmailResult[] result) {
            sendEmailRequest inValue = new sendEmailRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.messages = messages;
            sendEmailResponse retVal = ((Soap)(this)).sendEmail(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renderEmailTemplateResponse Soap.renderEmailTemplate(renderEmailTemplateRequest1 request) {
            return base.Channel.renderEmailTemplate(request);
        }
        
        public LimitInfo[] renderEmailTemplate(SessionHeader SessionHeader, CallOptions CallOptions, RenderEmailTemplateRequest[] renderRequests, out RenderEmailTemplateResult[] result) {
            renderEmailTemplateRequest1 inValue = new renderEmailTemplateRequest1();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.renderRequests = renderRequests;
            renderEmailTemplateResponse retVal = ((Soap)(this)).renderEmailTemplate(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renderStoredEmailTemplateResponse Soap.renderStoredEmailTemplate(renderStoredEmailTemplateRequest1 request) {
            return base.Channel.renderStoredEmailTemplate(request);
        }
        
        public LimitInfo[] renderStoredEmailTemplate(SessionHeader SessionHeader, CallOptions CallOptions, RenderStoredEmailTemplateRequest request, out RenderStoredEmailTemplateResult result) {
            renderStoredEmailTemplateRequest1 inValue = new renderStoredEmailTemplateRequest1();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.request = request;
            renderStoredEmailTemplateResponse retVal = ((Soap)(this)).renderStoredEmailTemplate(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        performQuickActionsResponse Soap.performQuickActions(performQuickActionsRequest request) {
            return base.Channel.performQuickActions(request);
        }
        
        public LimitInfo[] performQuickActions(SessionHeader SessionHeader, CallOptions CallOptions, AssignmentRuleHeader AssignmentRuleHeader, MruHeader MruHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, EmailHeader EmailHeader, OwnerChangeOption[] OwnerChangeOptions, PerformQuickActionRequest[] quickActions, out PerformQuickActionResult[] result) {
            performQuickActionsRequest inValue = new performQuickActionsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.AssignmentRuleHeader = AssignmentRuleHeader;
            inValue.MruHeader = MruHeader;
            inValue.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            inValue.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            inValue.StreamingEnabledHeader = StreamingEnabledHeader;
            inValue.AllOrNoneHeader = AllOrNoneHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.DebuggingHeader = DebuggingHeader;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.EmailHeader = EmailHeader;
            inValue.OwnerChangeOptions = OwnerChangeOptions;
            inValue.quickActions = quickActions;
            performQuickActionsResponse retVal = ((Soap)(this)).performQuickActions(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeQuickActionsResponse Soap.describeQuickActions(describeQuickActionsRequest request) {
            return base.Channel.describeQuickActions(request);
        }
        
        public LimitInfo[] describeQuickActions(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] quickActions, out DescribeQuickActionResult[] result) {
            describeQuickActionsRequest inValue = new describeQuickActionsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.quickActions = quickActions;
            describeQuickActionsResponse retVal = ((Soap)(this)).describeQuickActions(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeAvailableQuickActionsResponse Soap.describeAvailableQuickActions(describeAvailableQuickActionsRequest request) {
            return base.Channel.describeAvailableQuickActions(request);
        }
        
        public LimitInfo[] describeAvailableQuickActions(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string contextType, out DescribeAvailableQuickActionResult[] result) {
            describeAvailableQuickActionsRequest inValue = new describeAvailableQuickActionsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.contextType = contextType;
            describeAvailableQuickActionsResponse retVal = ((Soap)(this)).describeAvailableQuickActions(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        retrieveQuickActionTemplatesResponse Soap.retrieveQuickActionTemplates(retrieveQuickActionTemplatesRequest request) {
            return base.Channel.retrieveQuickActionTemplates(request);
        }
        
        public LimitInfo[] retrieveQuickActionTemplates(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] quickActionNames, string contextId, out QuickActionTemplateResult[] result) {
            retrieveQuickActionTemplatesRequest inValue = new retrieveQuickActionTemplatesRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.quickActionNames = quickActionNames;
            inValue.contextId = contextId;
            retrieveQuickActionTemplatesResponse retVal = ((Soap)(this)).retrieveQuickActionTemplates(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeVisualForceResponse Soap.describeVisualForce(describeVisualForceRequest request) {
            return base.Channel.describeVisualForce(request);
        }
        
        public LimitInfo[] describeVisualForce(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, bool includeAllDetails, string namespacePrefix, out DescribeVisualForceResult result) {
            describeVisualForceRequest inValue = new describeVisualForceRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.includeAllDetails = includeAllDetails;
            inValue.namespacePrefix = namespacePrefix;
            describeVisualForceResponse retVal = ((Soap)(this)).describeVisualForce(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findDuplicatesResponse Soap.findDuplicates(findDuplicatesRequest request) {
            return base.Channel.findDuplicates(request);
        }
        
        public LimitInfo[] findDuplicates(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, DuplicateRuleHeader DuplicateRuleHeader, sObject[] sObjects, out FindDuplicatesResult[] result) {
            findDuplicatesRequest inValue = new findDuplicatesRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.sObjects = sObjects;
            findDuplicatesResponse retVal = ((Soap)(this)).findDuplicates(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findDuplicatesByIdsResponse Soap.findDuplicatesByIds(findDuplicatesByIdsRequest request) {
            return base.Channel.findDuplicatesByIds(request);
        }
        
        public LimitInfo[] findDuplicatesByIds(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, DuplicateRuleHeader DuplicateRuleHeader, string[] ids, out FindDuplicatesResult[] result) {
            findDuplicatesByIdsRequest inValue = new findDuplicatesByIdsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.DuplicateRuleHeader = DuplicateRuleHeader;
            inValue.ids = ids;
            findDuplicatesByIdsResponse retVal = ((Soap)(this)).findDuplicatesByIds(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        describeNounsResponse Soap.describeNouns(describeNounsRequest request) {
            return base.Channel.describeNouns(request);
        }
        
        public LimitInfo[] describeNouns(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] nouns, bool onlyRenamed, bool includeFields, out DescribeNounResult[] result) {
            describeNounsRequest inValue = new describeNounsRequest();
            inValue.SessionHeader = SessionHeader;
            inValue.CallOptions = CallOptions;
            inValue.PackageVersionHeader = PackageVersionHeader;
            inValue.LocaleOptions = LocaleOptions;
            inValue.nouns = nouns;
            inValue.onlyRenamed = onlyRenamed;
            inValue.includeFields = includeFields;
            describeNounsResponse retVal = ((Soap)(this)).describeNouns(inValue);
            result = retVal.result;
            return retVal.LimitInfoHeader;
        }
    }
}
