namespace SciR.Resources {
    /// <summary>
    ///    Classe de recurso fortemente tipado para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen
    // novamente com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ScirResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ScirResources() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SciR.Resources.ScirResources", typeof(ScirResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipado.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Cloud.
        /// </summary>
        public static string appCloudTitle {
            get {
                return ResourceManager.GetString("appCloudTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aplicações.
        /// </summary>
        public static string applicationsMenu {
            get {
                return ResourceManager.GetString("applicationsMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aplicação.
        /// </summary>
        public static string applicationText {
            get {
                return ResourceManager.GetString("applicationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aplicação:.
        /// </summary>
        public static string applicationTwoDots {
            get {
                return ResourceManager.GetString("applicationTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aquisição.
        /// </summary>
        public static string aquisitionText {
            get {
                return ResourceManager.GetString("aquisitionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aponte para o código de barras.
        /// </summary>
        public static string barcodeText {
            get {
                return ResourceManager.GetString("barcodeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Bateria:.
        /// </summary>
        public static string batteryText {
            get {
                return ResourceManager.GetString("batteryText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Perda de Conexão.
        /// </summary>
        public static string btLostText {
            get {
                return ResourceManager.GetString("btLostText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Cancelar.
        /// </summary>
        public static string cancelText {
            get {
                return ResourceManager.GetString("cancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sinc. nuvem.
        /// </summary>
        public static string cloudSyncText {
            get {
                return ResourceManager.GetString("cloudSyncText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Dispositivo Conectado.
        /// </summary>
        public static string connectedDevice {
            get {
                return ResourceManager.GetString("connectedDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Conectado em.
        /// </summary>
        public static string connectedToText {
            get {
                return ResourceManager.GetString("connectedToText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Status de Conexão:.
        /// </summary>
        public static string connectionStateText {
            get {
                return ResourceManager.GetString("connectionStateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Status:.
        /// </summary>
        public static string connectionStatusText {
            get {
                return ResourceManager.GetString("connectionStatusText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Conectar.
        /// </summary>
        public static string connectMenu {
            get {
                return ResourceManager.GetString("connectMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Banco de Dados.
        /// </summary>
        public static string databaseMenu {
            get {
                return ResourceManager.GetString("databaseMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Descrição.
        /// </summary>
        public static string descriptionText {
            get {
                return ResourceManager.GetString("descriptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Descrição:.
        /// </summary>
        public static string descriptionTwoDot {
            get {
                return ResourceManager.GetString("descriptionTwoDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Propriedades do dispositivo.
        /// </summary>
        public static string devicePropertiesText {
            get {
                return ResourceManager.GetString("devicePropertiesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Outros Dispositivos.
        /// </summary>
        public static string disconnectedDevices {
            get {
                return ResourceManager.GetString("disconnectedDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Edições salvas!.
        /// </summary>
        public static string editionsSavedText {
            get {
                return ResourceManager.GetString("editionsSavedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Preencha o `Nome da Amostra` para salvar..
        /// </summary>
        public static string fillSampleNameDialog {
            get {
                return ResourceManager.GetString("fillSampleNameDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Geolocalização:.
        /// </summary>
        public static string geolocationTwoDots {
            get {
                return ResourceManager.GetString("geolocationTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Gráfico.
        /// </summary>
        public static string graphText {
            get {
                return ResourceManager.GetString("graphText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a O espectrômetro selecionado contém uma calibração inválida.
        /// </summary>
        public static string invalidCalibText {
            get {
                return ResourceManager.GetString("invalidCalibText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Número serial inválido. Por favor, tente novamente.
        /// </summary>
        public static string invalidSerialText {
            get {
                return ResourceManager.GetString("invalidSerialText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Banco de Dados Local.
        /// </summary>
        public static string localDatabaseTitle {
            get {
                return ResourceManager.GetString("localDatabaseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Logado em.
        /// </summary>
        public static string loggedIn {
            get {
                return ResourceManager.GetString("loggedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Falha ao conectar à nuvem.
        /// </summary>
        public static string loginFailedText {
            get {
                return ResourceManager.GetString("loginFailedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Login.
        /// </summary>
        public static string loginText {
            get {
                return ResourceManager.GetString("loginText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Login na Plataforma.
        /// </summary>
        public static string loginTitle {
            get {
                return ResourceManager.GetString("loginTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Falha na desconexão da nuvem. Por favor tente novamente.
        /// </summary>
        public static string logoutFailedText {
            get {
                return ResourceManager.GetString("logoutFailedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Desconecte e tente novamente.
        /// </summary>
        public static string logoutFirstText {
            get {
                return ResourceManager.GetString("logoutFirstText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Desconectar.
        /// </summary>
        public static string logoutText {
            get {
                return ResourceManager.GetString("logoutText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Medir.
        /// </summary>
        public static string measureText {
            get {
                return ResourceManager.GetString("measureText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Modelo:.
        /// </summary>
        public static string modelTwoDot {
            get {
                return ResourceManager.GetString("modelTwoDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Múltiplos.
        /// </summary>
        public static string multipleScans {
            get {
                return ResourceManager.GetString("multipleScans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Nova medição.
        /// </summary>
        public static string newItemTitle {
            get {
                return ResourceManager.GetString("newItemTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Notificações.
        /// </summary>
        public static string notificationText {
            get {
                return ResourceManager.GetString("notificationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Não Conectado.
        /// </summary>
        public static string notLinkedText {
            get {
                return ResourceManager.GetString("notLinkedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a OK.
        /// </summary>
        public static string okText {
            get {
                return ResourceManager.GetString("okText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Senha.
        /// </summary>
        public static string passwordText {
            get {
                return ResourceManager.GetString("passwordText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Por favor, selecione uma aplicação.
        /// </summary>
        public static string pleaseSelectAppText {
            get {
                return ResourceManager.GetString("pleaseSelectAppText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Valores previstos:.
        /// </summary>
        public static string predictedValuesTwoDots {
            get {
                return ResourceManager.GetString("predictedValuesTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Predições.
        /// </summary>
        public static string predictionsText {
            get {
                return ResourceManager.GetString("predictionsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Ler dispositivo.
        /// </summary>
        public static string readDeviceText {
            get {
                return ResourceManager.GetString("readDeviceText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Atualizar.
        /// </summary>
        public static string refreshApplicationsText {
            get {
                return ResourceManager.GetString("refreshApplicationsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Resultados.
        /// </summary>
        public static string resultsTitle {
            get {
                return ResourceManager.GetString("resultsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Nome da amostra.
        /// </summary>
        public static string sampleNameText {
            get {
                return ResourceManager.GetString("sampleNameText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a A amostra foi salva no dispositivo com o nome.
        /// </summary>
        public static string sampleSavedDialog {
            get {
                return ResourceManager.GetString("sampleSavedDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Amostra:.
        /// </summary>
        public static string sampleTwoDots {
            get {
                return ResourceManager.GetString("sampleTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Salvar.
        /// </summary>
        public static string saveText {
            get {
                return ResourceManager.GetString("saveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Tempo Esgotado.
        /// </summary>
        public static string scanningTimeoutText {
            get {
                return ResourceManager.GetString("scanningTimeoutText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a A leitura não foi salva:.
        /// </summary>
        public static string scanNotSavedDialog {
            get {
                return ResourceManager.GetString("scanNotSavedDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Leituras.
        /// </summary>
        public static string scansCount {
            get {
                return ResourceManager.GetString("scansCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Selecione a aplicação.
        /// </summary>
        public static string selectApplicationText {
            get {
                return ResourceManager.GetString("selectApplicationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Dispositivos.
        /// </summary>
        public static string selectDeviceTitle {
            get {
                return ResourceManager.GetString("selectDeviceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Espectros.
        /// </summary>
        public static string spectraTitle {
            get {
                return ResourceManager.GetString("spectraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Status.
        /// </summary>
        public static string statusTitle {
            get {
                return ResourceManager.GetString("statusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Parar.
        /// </summary>
        public static string stopText {
            get {
                return ResourceManager.GetString("stopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sucesso!.
        /// </summary>
        public static string successText {
            get {
                return ResourceManager.GetString("successText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sincronizado com sucesso.
        /// </summary>
        public static string syncCompleteText {
            get {
                return ResourceManager.GetString("syncCompleteText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sincronizar.
        /// </summary>
        public static string syncText {
            get {
                return ResourceManager.GetString("syncText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Temperatura:.
        /// </summary>
        public static string temperatureTwoDots {
            get {
                return ResourceManager.GetString("temperatureTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Inicializando calibrações e medições....
        /// </summary>
        public static string textInitializeCalibrationsAndReadings {
            get {
                return ResourceManager.GetString("textInitializeCalibrationsAndReadings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Coloque o sensor sobre a placa de referência….
        /// </summary>
        public static string textScanReference {
            get {
                return ResourceManager.GetString("textScanReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Espectrômetro calibrado.
        /// </summary>
        public static string textSpecCalibrated {
            get {
                return ResourceManager.GetString("textSpecCalibrated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Text.
        /// </summary>
        public static string textText {
            get {
                return ResourceManager.GetString("textText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Aquecendo o espectrômetro.
        /// </summary>
        public static string textWarmingUpSpec {
            get {
                return ResourceManager.GetString("textWarmingUpSpec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Data/Hora:.
        /// </summary>
        public static string timeStampTwoDots {
            get {
                return ResourceManager.GetString("timeStampTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Trincate.
        /// </summary>
        public static string triplicateCountText {
            get {
                return ResourceManager.GetString("triplicateCountText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Trincate.
        /// </summary>
        public static string triplicateScansText {
            get {
                return ResourceManager.GetString("triplicateScansText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Este dispositivo tem amostras salvas. Deseja tentar sincronizá-los com a nuvem?.
        /// </summary>
        public static string tryCloudSyncDialog {
            get {
                return ResourceManager.GetString("tryCloudSyncDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Usuário:.
        /// </summary>
        public static string userTwoDots {
            get {
                return ResourceManager.GetString("userTwoDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Validando sua conta....
        /// </summary>
        public static string validatingAccountText {
            get {
                return ResourceManager.GetString("validatingAccountText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Bem vindo.
        /// </summary>
        public static string welcomeText {
            get {
                return ResourceManager.GetString("welcomeText", resourceCulture);
            }
        }
    }
}
