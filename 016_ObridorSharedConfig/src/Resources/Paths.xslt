<?xml version="1.0" encoding="utf-8"?>
<!-- Splits the merged configuration (App.SaveConfiguration) back into the paths file: the settings
     that App.MergeConfigs takes from the paths file, and the root attributes. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:template match="/ConfigurationDefinition">
    <ConfigurationDefinition>
      <xsl:copy-of select="@*"/>
      <ActiveDirectory>
        <xsl:copy-of select="ActiveDirectory/CacheDuration|ActiveDirectory/CacheEnabled|ActiveDirectory/QueryAgainstDomain|ActiveDirectory/ShortTermCacheDuration"/>
      </ActiveDirectory>
      <AddressSearch>
        <xsl:copy-of select="AddressSearch/URI"/>
      </AddressSearch>
      <ObridorServices>
        <xsl:copy-of select="ObridorServices/URI|ObridorServices/Username|ObridorServices/Password"/>
      </ObridorServices>
      <CatalogueService>
        <xsl:copy-of select="CatalogueService/URI|CatalogueService/CSWUsername|CatalogueService/CSWPassword|CatalogueService/CacheInterval|CatalogueService/LinkFormat|CatalogueService/LinkUsername|CatalogueService/LinkPassword|CatalogueService/LocalProxy|CatalogueService/SigninPath"/>
      </CatalogueService>
      <EmailServer>
        <xsl:copy-of select="EmailServer/EnableSSL|EmailServer/Host|EmailServer/Username|EmailServer/Password|EmailServer/Port"/>
      </EmailServer>
      <External>
        <xsl:copy-of select="External/GdalData|External/ProjLib|External/OgrPath|External/GdalCore|External/PythonPath|External/ShpTree|External/Wkhtmltopdf"/>
      </External>
      <FeatureServer>
        <xsl:copy-of select="FeatureServer/URL|FeatureServer/Path"/>
      </FeatureServer>
      <Languages>
        <xsl:copy-of select="Languages/BaseLanguageFile|Languages/XSLFile"/>
      </Languages>
      <MapEditor>
        <xsl:copy-of select="MapEditor/MapDefinitionFile|MapEditor/ScintillaDefinitionsPath|MapEditor/SnippetDefinitionPath"/>
      </MapEditor>
      <MapProxy>
        <xsl:copy-of select="MapProxy/PythonExecutablePath|MapProxy/ConfigurationScriptPath|MapProxy/DefaultTilePath"/>
      </MapProxy>
      <MapServer>
        <xsl:copy-of select="MapServer/ImagePath|MapServer/TemplatesPath|MapServer/URL|MapServer/Version"/>
      </MapServer>
      <OwsEditor>
        <xsl:copy-of select="OwsEditor/SldSnippetDefinitionPath|OwsEditor/SldScintillaDefinitionsPath"/>
      </OwsEditor>
      <PDF>
        <xsl:copy-of select="PDF/URI|PDF/CustomFolder"/>
      </PDF>
      <MyAlerts>
        <xsl:copy-of select="MyAlerts/@enabled"/>
      </MyAlerts>
      <MyAlertsService>
        <xsl:copy-of select="MyAlertsService/@enabled"/>
        <xsl:copy-of select="MyAlertsService/AppPath|MyAlertsService/ServicePath|MyAlertsService/TransactionWebServiceURL|MyAlertsService/UserManagerWebServiceURL|MyAlertsService/UsersWebServiceURL"/>
        <Debug>
          <xsl:copy-of select="MyAlertsService/Debug/@enabled"/>
          <xsl:copy-of select="MyAlertsService/Debug/CacheFile|MyAlertsService/Debug/SnapFile"/>
        </Debug>
      </MyAlertsService>
      <Web>
        <xsl:copy-of select="Web/URL|Web/AutoRefresh|Web/RefreshAfter"/>
      </Web>
      <WebService>
        <xsl:copy-of select="WebService/RSSXSL|WebService/URL|WebService/MetadataWebServiceURL|WebService/WebStudioURL"/>
        <Map>
          <xsl:copy-of select="WebService/Map/ImagePath|WebService/Map/ImageURL"/>
        </Map>
      </WebService>
      <Workflow>
        <xsl:copy-of select="Workflow/ConsoleAppPath|Workflow/DynamicDataSourcePath|Workflow/SyncAppPath"/>
      </Workflow>
      <WPS>
        <xsl:copy-of select="WPS/URI|WPS/Username|WPS/Password"/>
      </WPS>
    </ConfigurationDefinition>
  </xsl:template>
</xsl:stylesheet>
