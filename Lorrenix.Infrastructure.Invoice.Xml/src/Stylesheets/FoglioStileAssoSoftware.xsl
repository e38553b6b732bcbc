<?xml version="1.0" encoding="utf-8"?>
<!-- Plain XSLT 1.0 view of a FatturaPA 1.2 document as HTML, read by FatturaHtmlService.
     The root element is matched with any prefix/namespace; the elements below it are unqualified. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />

  <xsl:template match="/">
    <html>
      <head>
        <title>Fattura elettronica</title>
        <style>
          body { font-family: sans-serif; font-size: 13px; margin: 16px; color: #222; }
          h1 { font-size: 18px; } h2 { font-size: 15px; margin-top: 18px; border-bottom: 1px solid #999; }
          table { border-collapse: collapse; width: 100%; margin-top: 6px; }
          th, td { border: 1px solid #bbb; padding: 3px 6px; text-align: left; vertical-align: top; }
          th { background: #eee; } td.n { text-align: right; }
          .parti { display: flex; gap: 16px; } .parti > div { flex: 1; }
        </style>
      </head>
      <body>
        <h1>Fattura elettronica <xsl:value-of select="*/@versione" /></h1>
        <xsl:apply-templates select="*/FatturaElettronicaHeader" />
        <xsl:apply-templates select="*/FatturaElettronicaBody" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="FatturaElettronicaHeader">
    <xsl:for-each select="DatiTrasmissione">
      <h2>Dati di trasmissione</h2>
      <table>
        <tr><th>Trasmittente</th><td><xsl:value-of select="concat(IdTrasmittente/IdPaese, IdTrasmittente/IdCodice)" /></td></tr>
        <tr><th>Progressivo invio</th><td><xsl:value-of select="ProgressivoInvio" /></td></tr>
        <tr><th>Formato</th><td><xsl:value-of select="FormatoTrasmissione" /></td></tr>
        <tr><th>Codice destinatario</th><td><xsl:value-of select="CodiceDestinatario" /></td></tr>
        <xsl:if test="PECDestinatario">
          <tr><th>PEC destinatario</th><td><xsl:value-of select="PECDestinatario" /></td></tr>
        </xsl:if>
      </table>
    </xsl:for-each>
    <div class="parti">
      <div>
        <h2>Cedente / prestatore</h2>
        <xsl:apply-templates select="CedentePrestatore" />
      </div>
      <div>
        <h2>Cessionario / committente</h2>
        <xsl:apply-templates select="CessionarioCommittente" />
      </div>
    </div>
  </xsl:template>

  <xsl:template match="CedentePrestatore | CessionarioCommittente">
    <xsl:variable name="a" select="DatiAnagrafici" />
    <p>
      <b>
        <xsl:choose>
          <xsl:when test="$a/Anagrafica/Denominazione"><xsl:value-of select="$a/Anagrafica/Denominazione" /></xsl:when>
          <xsl:otherwise><xsl:value-of select="normalize-space(concat($a/Anagrafica/Titolo, ' ', $a/Anagrafica/Nome, ' ', $a/Anagrafica/Cognome))" /></xsl:otherwise>
        </xsl:choose>
      </b>
      <xsl:if test="$a/IdFiscaleIVA">
        <br />Partita IVA: <xsl:value-of select="concat($a/IdFiscaleIVA/IdPaese, $a/IdFiscaleIVA/IdCodice)" />
      </xsl:if>
      <xsl:if test="$a/CodiceFiscale">
        <br />Codice fiscale: <xsl:value-of select="$a/CodiceFiscale" />
      </xsl:if>
      <xsl:if test="$a/RegimeFiscale">
        <br />Regime fiscale: <xsl:value-of select="$a/RegimeFiscale" />
      </xsl:if>
      <xsl:for-each select="Sede">
        <br /><xsl:value-of select="normalize-space(concat(Indirizzo, ' ', NumeroCivico))" />
        <br /><xsl:value-of select="normalize-space(concat(CAP, ' ', Comune))" />
        <xsl:if test="Provincia"> (<xsl:value-of select="Provincia" />)</xsl:if>
        <xsl:text> </xsl:text><xsl:value-of select="Nazione" />
      </xsl:for-each>
    </p>
  </xsl:template>

  <xsl:template match="FatturaElettronicaBody">
    <xsl:variable name="d" select="DatiGenerali/DatiGeneraliDocumento" />
    <h2>Documento n. <xsl:value-of select="$d/Numero" /> del <xsl:call-template name="data"><xsl:with-param name="v" select="$d/Data" /></xsl:call-template></h2>
    <table>
      <tr><th>Tipo documento</th><td><xsl:value-of select="$d/TipoDocumento" /></td></tr>
      <tr><th>Numero</th><td><xsl:value-of select="$d/Numero" /></td></tr>
      <tr><th>Data</th><td><xsl:call-template name="data"><xsl:with-param name="v" select="$d/Data" /></xsl:call-template></td></tr>
      <tr><th>Divisa</th><td><xsl:value-of select="$d/Divisa" /></td></tr>
      <xsl:if test="$d/ImportoTotaleDocumento">
        <tr><th>Importo totale</th><td><xsl:value-of select="$d/ImportoTotaleDocumento" /></td></tr>
      </xsl:if>
      <xsl:for-each select="$d/DatiBollo">
        <tr><th>Bollo virtuale</th><td><xsl:value-of select="BolloVirtuale" /><xsl:text> </xsl:text><xsl:value-of select="ImportoBollo" /></td></tr>
      </xsl:for-each>
      <xsl:for-each select="$d/DatiRitenuta">
        <tr><th>Ritenuta</th><td><xsl:value-of select="concat(TipoRitenuta, ' ', ImportoRitenuta, ' (', AliquotaRitenuta, '%) causale ', CausalePagamento)" /></td></tr>
      </xsl:for-each>
      <xsl:for-each select="$d/Causale">
        <tr><th>Causale</th><td><xsl:value-of select="." /></td></tr>
      </xsl:for-each>
    </table>

    <h2>Dettaglio linee</h2>
    <table>
      <tr><th>N.</th><th>Descrizione</th><th>Quantità</th><th>Prezzo unitario</th><th>Prezzo totale</th><th>IVA %</th><th>Natura</th></tr>
      <xsl:for-each select="DatiBeniServizi/DettaglioLinee">
        <tr>
          <td><xsl:value-of select="NumeroLinea" /></td>
          <td><xsl:value-of select="Descrizione" /></td>
          <td class="n"><xsl:value-of select="normalize-space(concat(Quantita, ' ', UnitaMisura))" /></td>
          <td class="n"><xsl:value-of select="PrezzoUnitario" /></td>
          <td class="n"><xsl:value-of select="PrezzoTotale" /></td>
          <td class="n"><xsl:value-of select="AliquotaIVA" /></td>
          <td><xsl:value-of select="Natura" /></td>
        </tr>
      </xsl:for-each>
    </table>

    <h2>Riepilogo IVA</h2>
    <table>
      <tr><th>IVA %</th><th>Natura</th><th>Imponibile</th><th>Imposta</th><th>Esigibilità</th><th>Riferimento normativo</th></tr>
      <xsl:for-each select="DatiBeniServizi/DatiRiepilogo">
        <tr>
          <td class="n"><xsl:value-of select="AliquotaIVA" /></td>
          <td><xsl:value-of select="Natura" /></td>
          <td class="n"><xsl:value-of select="ImponibileImporto" /></td>
          <td class="n"><xsl:value-of select="Imposta" /></td>
          <td><xsl:value-of select="EsigibilitaIVA" /></td>
          <td><xsl:value-of select="RiferimentoNormativo" /></td>
        </tr>
      </xsl:for-each>
    </table>

    <xsl:if test="DatiPagamento">
      <h2>Pagamento</h2>
      <table>
        <tr><th>Condizioni</th><th>Modalità</th><th>Scadenza</th><th>Importo</th><th>IBAN</th><th>Beneficiario</th></tr>
        <xsl:for-each select="DatiPagamento/DettaglioPagamento">
          <tr>
            <td><xsl:value-of select="../CondizioniPagamento" /></td>
            <td><xsl:value-of select="ModalitaPagamento" /></td>
            <td><xsl:call-template name="data"><xsl:with-param name="v" select="DataScadenzaPagamento" /></xsl:call-template></td>
            <td class="n"><xsl:value-of select="ImportoPagamento" /></td>
            <td><xsl:value-of select="IBAN" /></td>
            <td><xsl:value-of select="Beneficiario" /></td>
          </tr>
        </xsl:for-each>
      </table>
    </xsl:if>
  </xsl:template>

  <!-- yyyy-mm-dd becomes dd/mm/yyyy; anything else is shown as it is. -->
  <xsl:template name="data">
    <xsl:param name="v" />
    <xsl:choose>
      <xsl:when test="string-length($v) = 10"><xsl:value-of select="concat(substring($v, 9, 2), '/', substring($v, 6, 2), '/', substring($v, 1, 4))" /></xsl:when>
      <xsl:otherwise><xsl:value-of select="$v" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
