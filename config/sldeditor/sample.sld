<?xml version="1.0" encoding="utf-8"?>
<StyledLayerDescriptor version="1.0.0" xmlns="http://www.opengis.net/sld" xmlns:ogc="http://www.opengis.net/ogc" xmlns:xlink="http://www.w3.org/1999/xlink" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xsi:schemaLocation="http://www.opengis.net/sld StyledLayerDescriptor.xsd">
  <NamedLayer>
    <Name>parks</Name>
    <UserStyle>
      <Title>Parks</Title>
      <FeatureTypeStyle>
        <Rule>
          <Name>Park</Name>
          <PolygonSymbolizer>
            <Fill>
              <CssParameter name="fill">#78c878</CssParameter>
            </Fill>
            <Stroke>
              <CssParameter name="stroke">#287828</CssParameter>
              <CssParameter name="stroke-width">2</CssParameter>
            </Stroke>
          </PolygonSymbolizer>
        </Rule>
      </FeatureTypeStyle>
    </UserStyle>
  </NamedLayer>
</StyledLayerDescriptor>
