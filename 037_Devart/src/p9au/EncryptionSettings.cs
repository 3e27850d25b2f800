/*
 * Holds the choices for an encryption setup, such as whether encryption is on, which algorithm is
 * used, and whether a certificate or an asymmetric key protects the key, and reports changes
 * through PropertyChanged. Only the four flag properties and UseAsymmetricKey raise the event, and
 * each raises it only when the stored value actually changes. The auto-properties and lists change
 * without any notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace p9au
{
    class EncryptionSettings : INotifyPropertyChanged
    {
        private bool privateUseCertificate;
        private bool privateRegenerateEncryptionKey;
        private bool privateReencryptEncryptionKey;
        private bool privateEnableEncryption;
        public EncryptionAlgorithmName EncryptionAlgorithmName { get; set; }
        public EncryptionAlgorithm SelectedEncryptionAlgorithm { get; set; }
        public bool RegenerateEncryptionKey
        {
            get { return privateRegenerateEncryptionKey; }
            set
            {
                if (privateRegenerateEncryptionKey != value)
                {
                    privateRegenerateEncryptionKey = value;
                    OnPropertyChanged("RegenerateEncryptionKey");
                }
            }
        }
        public bool ReencryptEncryptionKey
        {
            get { return privateReencryptEncryptionKey; }
            set
            {
                if (privateReencryptEncryptionKey != value)
                {
                    privateReencryptEncryptionKey = value;
                    OnPropertyChanged("ReencryptEncryptionKey");
                }
            }
        }
        public bool UseCertificate
        {
            get { return privateUseCertificate; }
            set
            {
                if (privateUseCertificate != value)
                {
                    privateUseCertificate = value;
                    OnPropertyChanged("UseCertificate");
                }
            }
        }
        /// <summary>
        /// Shares the certificate field with UseCertificate as its inverse, so setting this to true
        /// sets UseCertificate to false. The event names only "UseAsymmetricKey", while setting
        /// UseCertificate names only "UseCertificate".
        /// </summary>
        public bool UseAsymmetricKey
        {
            get { return !UseCertificate; }
            set
            {
                // Example: with privateUseCertificate true, setting value true compares true !=
                // false, stores false and raises the event; setting true again finds no change and
                // does nothing.
                if (privateUseCertificate != !value)
                {
                    privateUseCertificate = !value;
                    OnPropertyChanged("UseAsymmetricKey");
                }
            }
        }
        public string SelectedCertificate { get; set; }
        public string SelectedAsymmetricKey { get; set; }
        public List<EncryptionAlgorithm> EncryptionAlgorithms { get; set; }
        /// <summary>
        /// Private setters keep these lists fixed after construction, so callers fill the instances
        /// that the constructor creates.
        /// </summary>
        public List<string> AvailableCertificates { get; private set; }
        public List<string> AvailableAsymmetricKeys { get; private set; }
        public bool EnableEncryption
        {
            get { return privateEnableEncryption; }
            set
            {
                if (privateEnableEncryption != value)
                {
                    privateEnableEncryption = value;
                    OnPropertyChanged("EnableEncryption");
                }
            }
        }
        /// <summary>
        /// Starts all three lists empty rather than null.
        /// </summary>
        public EncryptionSettings()
        {
            EncryptionAlgorithms = new List<EncryptionAlgorithm>();
            AvailableCertificates = new List<string>();
            AvailableAsymmetricKeys = new List<string>();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the handler is null, so nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
