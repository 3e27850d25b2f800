namespace Devart.Data.Internal.PartnerService {

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeDataCategoryGroupStructures", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
public class describeDataCategoryGroupStructuresRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;

    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LocaleOptions LocaleOptions;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    [System.Xml.Serialization.XmlElementAttribute("pairs")]
    public DataCategoryGroupSobjectTypePair[] pairs;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
    public bool topCategoriesOnly;

    public describeDataCategoryGroupStructuresRequest() {
    }
    
    public describeDataCategoryGroupStructuresRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, DataCategoryGroupSobjectTypePair[] pairs, bool topCategoriesOnly) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.LocaleOptions = LocaleOptions;
        this.pairs = pairs;
        this.topCategoriesOnly = topCategoriesOnly;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeKnowledgeSettingsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeKnowledgeSettingsResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public KnowledgeSettings result;
    
    public describeKnowledgeSettingsResponse() {
    }
    
    public describeKnowledgeSettingsResponse(LimitInfo[] LimitInfoHeader, KnowledgeSettings result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeKnowledgeSettings", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeKnowledgeSettingsRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;

    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LocaleOptions LocaleOptions;
    
    public describeKnowledgeSettingsRequest() {
    }
    
    public describeKnowledgeSettingsRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.LocaleOptions = LocaleOptions;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeAppMenuResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeAppMenuResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.Xml.Serialization.XmlArrayItemAttribute("appMenuItems", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    public DescribeAppMenuItem[] result;
    
    public describeAppMenuResponse() {
    }
    
    public describeAppMenuResponse(LimitInfo[] LimitInfoHeader, DescribeAppMenuItem[] result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeAppMenu", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeAppMenuRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public AppMenuType appMenuType;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string networkId;
    
    public describeAppMenuRequest() {
    }
    
    public describeAppMenuRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, AppMenuType appMenuType, string networkId) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.appMenuType = appMenuType;
        this.networkId = networkId;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeGlobalThemeResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeGlobalThemeResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public DescribeGlobalTheme result;
    
    public describeGlobalThemeResponse() {
    }
    
    public describeGlobalThemeResponse(LimitInfo[] LimitInfoHeader, DescribeGlobalTheme result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeGlobalTheme", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeGlobalThemeRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    public describeGlobalThemeRequest() {
    }
    
    public describeGlobalThemeRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeThemeResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeThemeResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.Xml.Serialization.XmlArrayItemAttribute("themeItems", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public DescribeThemeItem[] result;
    
    public describeThemeResponse() {
    }
    
    public describeThemeResponse(LimitInfo[] LimitInfoHeader, DescribeThemeItem[] result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeTheme", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeThemeRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.Xml.Serialization.XmlElementAttribute("sobjectType")]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public string[] sobjectType;
    
    public describeThemeRequest() {
    }
    
    public describeThemeRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string[] sobjectType) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.sobjectType = sobjectType;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeLayoutResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeLayoutResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public DescribeLayoutResult result;
    
    public describeLayoutResponse() {
    }
    
    public describeLayoutResponse(LimitInfo[] LimitInfoHeader, DescribeLayoutResult result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeLayout", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeLayoutRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public string sObjectType;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string layoutName;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=2)]
    [System.Xml.Serialization.XmlElementAttribute("recordTypeIds")]
    public string[] recordTypeIds;
    
    public describeLayoutRequest() {
    }
    
    public describeLayoutRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string layoutName, string[] recordTypeIds) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.sObjectType = sObjectType;
        this.layoutName = layoutName;
        this.recordTypeIds = recordTypeIds;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSoftphoneLayoutResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSoftphoneLayoutResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public DescribeSoftphoneLayoutResult result;
    
    public describeSoftphoneLayoutResponse() {
    }
    
    public describeSoftphoneLayoutResponse(LimitInfo[] LimitInfoHeader, DescribeSoftphoneLayoutResult result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSoftphoneLayout", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSoftphoneLayoutRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    public describeSoftphoneLayoutRequest() {
    }
    
    public describeSoftphoneLayoutRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchLayoutsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchLayoutsResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.Xml.Serialization.XmlElementAttribute("result", IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public DescribeSearchLayoutResult[] result;
    
    public describeSearchLayoutsResponse() {
    }
    
    public describeSearchLayoutsResponse(LimitInfo[] LimitInfoHeader, DescribeSearchLayoutResult[] result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchLayouts", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchLayoutsRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.Xml.Serialization.XmlElementAttribute("sObjectType")]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public string[] sObjectType;
    
    public describeSearchLayoutsRequest() {
    }
    
    public describeSearchLayoutsRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string[] sObjectType) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.sObjectType = sObjectType;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchableEntitiesResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchableEntitiesResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.Xml.Serialization.XmlElementAttribute("result")]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public DescribeSearchableEntityResult[] result;
    
    public describeSearchableEntitiesResponse() {
    }
    
    public describeSearchableEntitiesResponse(LimitInfo[] LimitInfoHeader, DescribeSearchableEntityResult[] result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchableEntities", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchableEntitiesRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public bool includeOnlyEntitiesWithTabs;
    
    public describeSearchableEntitiesRequest() {
    }
    
    public describeSearchableEntitiesRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, bool includeOnlyEntitiesWithTabs) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.includeOnlyEntitiesWithTabs = includeOnlyEntitiesWithTabs;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchScopeOrderResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchScopeOrderResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.Xml.Serialization.XmlElementAttribute("result")]
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public DescribeSearchScopeOrderResult[] result;
    
    public describeSearchScopeOrderResponse() {
    }
    
    public describeSearchScopeOrderResponse(LimitInfo[] LimitInfoHeader, DescribeSearchScopeOrderResult[] result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeSearchScopeOrder", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeSearchScopeOrderRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    public describeSearchScopeOrderRequest() {
    }
    
    public describeSearchScopeOrderRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeCompactLayoutsResponse", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeCompactLayoutsResponse {
    
    [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public LimitInfo[] LimitInfoHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public DescribeCompactLayoutsResult result;
    
    public describeCompactLayoutsResponse() {
    }
    
    public describeCompactLayoutsResponse(LimitInfo[] LimitInfoHeader, DescribeCompactLayoutsResult result) {
        this.LimitInfoHeader = LimitInfoHeader;
        this.result = result;
    }
}

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="describeCompactLayouts", WrapperNamespace="urn:partner.soap.sforce.com", IsWrapped=true)]
public class describeCompactLayoutsRequest {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public SessionHeader SessionHeader;
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public CallOptions CallOptions;

    [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
    [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:partner.soap.sforce.com")]
    public PackageVersion[] PackageVersionHeader;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=0)]
    public string sObjectType;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:partner.soap.sforce.com", Order=1)]
    [System.Xml.Serialization.XmlElementAttribute("recordTypeIds")]
    public string[] recordTypeIds;
    
    public describeCompactLayoutsRequest() {
    }
    
    public describeCompactLayoutsRequest(SessionHeader SessionHeader, CallOptions CallOptions, PackageVersion[] PackageVersionHeader, string sObjectType, string[] recordTypeIds) {
        this.SessionHeader = SessionHeader;
        this.CallOptions = CallOptions;
        this.PackageVersionHeader = PackageVersionHeader;
        this.sObjectType = sObjectType;
        this.recordTypeIds = recordTypeIds;
    }
}

}
