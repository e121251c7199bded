/*
 * Collects two lines of up to 16 characters and sends them to a reader over a serial port, trying
 * either the port chosen in the combo box or, in automatic mode, every detected port in a fixed
 * order. Lang must be filled by Lang.init before updateCombo runs, because the Automatic entry's
 * caption comes from Lang.get. write_Click picks the port or ports and calls send_write_on for
 * each. send_write_on drives RTComm in the order open, ping, send_raw_command, ReadByte, close,
 * and returns one of the negative codes below. The chosen port's caption is saved in user settings
 * and matched again at the next start.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Management;

namespace V8_Customizer
{
    /// <summary>
    /// Filled by RTComm.get_loaded_application from the two bytes that follow a 0x84 reply.
    /// </summary>
    public class AppInfo
    {
        public int id;
        public int version;
    }

    /// <summary>
    /// RTComm.getPorts sets this from the device ID prefix, and write_Click uses it to order ports
    /// in automatic mode.
    /// </summary>
    public enum Bus { USB, Bluetooth }

    /// <summary>
    /// Window with two 16-character masked text boxes, Clear and Write buttons, and a port combo
    /// box whose index 0 is always the Automatic entry.
    /// </summary>
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Button clear_button;
        private Button write_button;
        private MaskedTextBox maskedTextBox1;
        private MaskedTextBox maskedTextBox2;

        // Error codes
        private const int SUCCESS = 0;
        /// <summary>
        /// Result codes of send_write_on; every failure is negative, so only SUCCESS is zero.
        /// </summary>
        private const int ERROR_OPENING_PORT = -1;
        private const int ERROR_NO_READER_FOUND = -2;
        private const int ERROR_BAD_APPLICATION = -3;
        private const int ERROR_NO_TRANSPONDER_FOUND = -4;

        /// <summary>
        /// write_Click shows no message box for this code, and in automatic mode it ends the port
        /// search just as success does.
        /// </summary>
        private const int FAILED_BUT_SILENT = -5;

        private ComboBox portCombo;
        private GroupBox configurationBox;

        /// <summary>
        /// Lang.init has to run before updateCombo: with no language tables, Lang.get would index
        /// an empty list and throw.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            Lang.init();
            updateCombo();

            // The saved value is a caption such as "COM4 (USB)", so it only matches if the same
            // COM number is found again on the same bus.
            string preferred_port = Properties.Settings.Default.Serial;
            Console.WriteLine("preferred: " + preferred_port);
            // Stays -1 when nothing matches, for example with the empty default setting, and the
            // Automatic entry is then selected.
            int n = -1;
            for (int i = 0; i < portCombo.Items.Count; i++)
            {
                PortInfo port = (PortInfo)portCombo.Items[i];
                if (port.caption == preferred_port)
                {
                    n = i;
                    break;
                }
            }
            if (n != -1)
            {
                portCombo.SelectedIndex = n;
            }
            else
            {
                portCombo.SelectedIndex = 0;
            }
        }

        // Fill the combobox with the available (and supported) COM ports.
        private void updateCombo()
        {
            // Rebuilds the list from scratch; the placeholder added first has no name and is never
            // passed to send_write_on, because index 0 is handled as automatic mode.
            PortInfo[] ports = RTComm.getPorts();
            portCombo.Items.Clear();
            PortInfo sel = new PortInfo();
            sel.caption = Lang.get(Lang.AUTOMATIC);
            portCombo.Items.Add(sel);
            foreach (PortInfo port in ports)
            {
                portCombo.Items.Add(port);
            }
        }

        void clear_Click(object sender, EventArgs e)
        {
            maskedTextBox1.Clear();
            maskedTextBox2.Clear();
        }

        // Store the port picked by the user as the preferred one
        void portCombo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Stores the caption rather than the port name, because the constructor matches on
            // captions; choosing Automatic stores its translated caption.
            Properties.Settings.Default.Serial = ((PortInfo)portCombo.SelectedItem).caption;
            Properties.Settings.Default.Save();
        }

        // Send text to reader memory
        void write_Click(object sender, EventArgs e)
        {
            // In automatic mode this is overwritten by each attempt, so after a full loop without
            // a stop code it holds the last port's result.
            int ret = SUCCESS;

            this.Cursor = Cursors.WaitCursor;

            // Index 0 is always the Automatic placeholder added by updateCombo.
            if (portCombo.SelectedIndex == 0) // Automatic port selection
            {
                PortInfo[] all_ports = RTComm.getPorts();
                // The cursor is reset before the early return; otherwise the wait cursor would
                // stay on.
                if (all_ports.Length == 0)
                {
                    MessageBox.Show(Lang.get(Lang.ERROR_NO_PORT), Lang.get(Lang.ERROR));
                    this.Cursor = Cursors.Default;
                    return;
                }

                // We head for wired ports first
                List<PortInfo> ports = new List<PortInfo>();
                // PortInfo does not override Equals, so Contains compares references; this works
                // because getPorts hands out the same cached object for a COM number each time.
                // Example: COM5 Bluetooth marked wired and COM3 USB are ordered COM5, COM3.
                foreach (PortInfo port in all_ports)
                {
                    if (port.wired && !ports.Contains(port))
                    {
                        ports.Add(port);
                    }
                }
                // then USB ports
                foreach (PortInfo port in all_ports)
                {
                    // Ports already added by the wired pass are skipped here and in the Bluetooth
                    // pass, so each port is tried at most once.
                    if (port.bus == Bus.USB && !ports.Contains(port))
                    {
                        ports.Add(port);
                    }
                }
                // then Bluetooth ports
                foreach (PortInfo port in all_ports)
                {
                    if (port.bus == Bus.Bluetooth && !ports.Contains(port))
                    {
                        ports.Add(port);
                    }
                }
                Console.WriteLine("Sorted ports:");
                foreach (PortInfo port in ports)
                {
                    Console.WriteLine(port.caption);
                }

                // We send the write on all ports, until we succeed or we try all
                foreach (PortInfo port in ports)
                {
                    // Every code in this test can only come after a successful ping, so a reader
                    // answered on this port. Marking it wired moves it to the front of later
                    // automatic searches, since the cached PortInfo keeps the flag.
                    ret = send_write_on(port.name);
                    if (ret == SUCCESS || ret == ERROR_NO_TRANSPONDER_FOUND || ret == ERROR_BAD_APPLICATION || ret == FAILED_BUT_SILENT)
                    {
                        port.wired = true;
                        break;
                    }
                }
            }
            else
            {
                // Manual mode makes a single attempt on the chosen port.
                PortInfo port = (PortInfo)portCombo.SelectedItem;
                ret = send_write_on(port.name);
            }

            // ERROR_OPENING_PORT and ERROR_NO_READER_FOUND both end in the final branch and show
            // the no-reader message; FAILED_BUT_SILENT shows nothing.
            if (ret == SUCCESS)
            {
                System.Media.SystemSounds.Asterisk.Play();
                MessageBox.Show(Lang.get(Lang.SUCCESS));
            }
            else if (ret == ERROR_NO_TRANSPONDER_FOUND)
            {
                System.Media.SystemSounds.Hand.Play();
                MessageBox.Show(Lang.get(Lang.ERROR_NO_TRANSPONDER), Lang.get(Lang.ERROR));
            }
            else if (ret == ERROR_BAD_APPLICATION)
            {
                System.Media.SystemSounds.Hand.Play();
                MessageBox.Show(Lang.get(Lang.ERROR_BAD_APPLICATION), Lang.get(Lang.ERROR));
            }
            else if (ret != FAILED_BUT_SILENT)
            {
                System.Media.SystemSounds.Hand.Play();
                MessageBox.Show(Lang.get(Lang.ERROR_NO_READER), Lang.get(Lang.ERROR));
            }

            this.Cursor = Cursors.Default;
        }

        // Errors are :
        // ERROR_OPENING_PORT
        // ERROR_NO_READER_FOUND
        // ERROR_NO_TRANSPONDER_FOUND
        // FAILED_BUT_SILENT
        private int send_write_on(String pname)
        {
            // This stays the result whenever the ping succeeded but the reply byte was not 0x85 or
            // an exception was caught.
            int ret = ERROR_NO_TRANSPONDER_FOUND;
            RTComm reader = new RTComm();
            // RTComm.open catches the failure and returns false, so nothing needs closing here.
            bool open_ok = reader.open(pname);
            if (!open_ok)
            {
                return ERROR_OPENING_PORT;
            }
            // Two tries of up to 500 ms each; on success RTComm raises the read timeout to 2500
            // ms, and that timeout applies to the ReadByte below.
            bool ping_ok = reader.ping(2);
            if (!ping_ok)
            {
                reader.close();
                return ERROR_NO_READER_FOUND;
            }

            try
            {
                // With IncludePrompt and a 16-position mask, Text always has 16 characters, and
                // unfilled positions show the prompt '_', which is turned into a space. Example:
                // "HELLO" becomes "HELLO" followed by 11 spaces. Encoding.ASCII turns any
                // non-ASCII letter into '?'.
                String text1 = maskedTextBox1.Text.Replace('_', ' ');
                String text2 = maskedTextBox2.Text.Replace('_', ' ');
                byte[] bytes1 = Encoding.ASCII.GetBytes(text1);
                byte[] bytes2 = Encoding.ASCII.GetBytes(text2);
                // When both boxes are blank, 16 zero bytes per line are sent instead of 32 spaces.
                if (text1.Trim().Length == 0 && text2.Trim().Length == 0)
                {
                    bytes1 = new byte[16];
                    bytes2 = new byte[16];
                }

                // Payload is 0x05 followed by 16 + 16 text bytes, 33 in all; send_raw_command
                // wraps it in the frame bytes.
                MemoryStream ms = new MemoryStream();
                ms.WriteByte(0x05);
                ms.Write(bytes1, 0, bytes1.Length);
                ms.Write(bytes2, 0, bytes2.Length);
                reader.send_raw_command(ms.ToArray());

                // A reply that does not arrive within the read timeout throws, and the empty catch
                // leaves ret as ERROR_NO_TRANSPONDER_FOUND.
                int ret2 = reader.ReadByte();
                // A 0x85 reply shows its own "OK" box and returns FAILED_BUT_SILENT, so
                // write_Click adds no second message.
                if (ret2 == 0x85)
                {
                    MessageBox.Show("OK");
                    ret = FAILED_BUT_SILENT;
                }
            }
            catch (Exception ex)
            {
            }

            // Runs on every path after a successful ping, including after a caught exception.
            reader.close();
            return ret;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout; these button and group captions are fixed text, not taken from Lang.
        /// It wires the Clear, Write and SelectionChangeCommitted handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.clear_button = new System.Windows.Forms.Button();
            this.write_button = new System.Windows.Forms.Button();
            this.maskedTextBox1 = new System.Windows.Forms.MaskedTextBox();
            this.maskedTextBox2 = new System.Windows.Forms.MaskedTextBox();
            this.portCombo = new System.Windows.Forms.ComboBox();
            this.configurationBox = new System.Windows.Forms.GroupBox();
            this.configurationBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // clear_button
            // 
            this.clear_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.clear_button.Location = new System.Drawing.Point(12, 108);
            this.clear_button.Name = "clear_button";
            this.clear_button.Size = new System.Drawing.Size(75, 23);
            this.clear_button.TabIndex = 1;
            this.clear_button.Text = "Clear";
            this.clear_button.UseVisualStyleBackColor = true;
            this.clear_button.Click += new System.EventHandler(this.clear_Click);
            // 
            // write_button
            // 
            this.write_button.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.write_button.Location = new System.Drawing.Point(93, 108);
            this.write_button.Name = "write_button";
            this.write_button.Size = new System.Drawing.Size(75, 23);
            this.write_button.TabIndex = 3;
            this.write_button.Text = "Write";
            this.write_button.UseVisualStyleBackColor = true;
            this.write_button.Click += new System.EventHandler(this.write_Click);
            // 
            // maskedTextBox1
            // 
            this.maskedTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox1.Location = new System.Drawing.Point(12, 12);
            this.maskedTextBox1.Mask = "aaaaaaaaaaaaaaaa";
            this.maskedTextBox1.Name = "maskedTextBox1";
            this.maskedTextBox1.Size = new System.Drawing.Size(210, 29);
            this.maskedTextBox1.TabIndex = 5;
            this.maskedTextBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.maskedTextBox1.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePrompt;
            // 
            // maskedTextBox2
            // 
            this.maskedTextBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox2.Location = new System.Drawing.Point(12, 47);
            this.maskedTextBox2.Mask = "aaaaaaaaaaaaaaaa";
            this.maskedTextBox2.Name = "maskedTextBox2";
            this.maskedTextBox2.Size = new System.Drawing.Size(210, 29);
            this.maskedTextBox2.TabIndex = 6;
            this.maskedTextBox2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.maskedTextBox2.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePrompt;
            // 
            // portCombo
            // 
            this.portCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.portCombo.FormattingEnabled = true;
            this.portCombo.Location = new System.Drawing.Point(6, 21);
            this.portCombo.Name = "portCombo";
            this.portCombo.Size = new System.Drawing.Size(143, 24);
            this.portCombo.TabIndex = 9;
            this.portCombo.TabStop = false;
            this.portCombo.SelectionChangeCommitted += new System.EventHandler(this.portCombo_SelectionChangeCommitted);
            // 
            // configurationBox
            // 
            this.configurationBox.Controls.Add(this.portCombo);
            this.configurationBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.configurationBox.Location = new System.Drawing.Point(229, 79);
            this.configurationBox.Name = "configurationBox";
            this.configurationBox.Size = new System.Drawing.Size(155, 52);
            this.configurationBox.TabIndex = 16;
            this.configurationBox.TabStop = false;
            this.configurationBox.Text = "Configuration";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(396, 143);
            this.Controls.Add(this.configurationBox);
            this.Controls.Add(this.maskedTextBox2);
            this.Controls.Add(this.maskedTextBox1);
            this.Controls.Add(this.write_button);
            this.Controls.Add(this.clear_button);
            this.Name = "MainForm";
            this.Text = "V8 - Customizer";
            this.configurationBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }

    /// <summary>
    /// Static string tables indexed by the int constants below; init appends English, French and
    /// Spanish in that order, so index 0 is English and is the default.
    /// </summary>
    class Lang
    {
        /// <summary>
        /// Each constant is a slot index shared by all language arrays; slots that were never
        /// assigned hold null.
        /// </summary>
        public static int NAME = 0;
        public static int MENU_FILE = 1;
        public static int MENU_EXIT = 2;
        public static int MENU_LANGUAGE = 3;
        public static int AUTOMATIC = 4;
        public static int IDENTIFICATION = 5;

        public static int PHONE1 = 6;
        public static int PHONE2 = 7;

        public static int CONFIGURATION = 8;
        public static int READ = 9;
        public static int WRITE = 10;
        public static int CLEAR = 11;

        public static int ERROR_NO_PORT = 12;
        public static int ERROR = 13;
        public static int ERROR_NO_TRANSPONDER = 14;
        public static int ERROR_BAD_APPLICATION = 15;
        public static int ERROR_NO_READER = 16;
        public static int FOUND_IN_MEMORY = 17;
        public static int BAD_VALUE = 18;
        public static int SUCCESS = 19;
        public static int PRELOAD = 20;
        public static int CONFIRMATION = 21;
        public static int READY_TO_WRITE = 22;
        public static int WRITE_PHONES = 23;

        public static int BT_OFF = 24;
        public static int BT_OK = 25;
        public static int BT_PAIRING_ERROR = 26;
        public static int BT_ALREADY_PAIRED = 27;


        public static int APP_UPDATING = 28;
        public static int APP_UPDATED = 29;
        public static int APP_UPDATE_ERROR = 30;


        /// <summary>
        /// Index into Languages used by get; kept in range by setLanguage.
        /// </summary>
        private static int selected = 0;

        /// <summary>
        /// Calling init a second time would append a second copy of each table.
        /// </summary>
        private static List<String[]> Languages = new List<String[]>();

        public static void init()
        {
            // ENGLISH
            String[] en = new String[1024];
            en[NAME] = "English";
            en[MENU_FILE] = "File";
            en[MENU_EXIT] = "Exit";
            en[MENU_LANGUAGE] = "Language";
            en[AUTOMATIC] = "Automatic";
            en[IDENTIFICATION] = "Identification";
            en[PHONE1] = "Phone 1";
            en[PHONE2] = "Phone 2";
            en[CONFIGURATION] = "Configuration";
            en[READ] = "Read";
            en[WRITE] = "Write";
            en[CLEAR] = "Clear";
            en[ERROR_NO_PORT] = "Error, no serial port found. Please connect RT100v8 and turn it on ...";
            en[ERROR] = "Error";
            en[ERROR_NO_TRANSPONDER] = "No transponder found";
            en[ERROR_BAD_APPLICATION] = "Bad application loaded in reader";
            en[ERROR_NO_READER] = "No reader found";
            en[FOUND_IN_MEMORY] = "found a transponder in reader memory";
            en[BAD_VALUE] = "Bad value";
            en[SUCCESS] = "Success";
            en[PRELOAD] = "No transponder found. Do you want to load data in reader memory ?";
            en[CONFIRMATION] = "Confirmation";
            en[READY_TO_WRITE] = "Reader is ready to write, you can disconnect it from the computer";
            en[WRITE_PHONES] = "Write Phones 1 + 2";

            en[BT_OFF] = "No bluetooth module found";
            en[BT_OK] = "Device successfully paired !";
            en[BT_PAIRING_ERROR] = "Pairing error";
            en[BT_ALREADY_PAIRED] = "This device is already paired";

            en[APP_UPDATING] = "Updating RT100-V8 reader ...";
            en[APP_UPDATED] = "Reader has been updated, please scan a transponder again";
            en[APP_UPDATE_ERROR] = "Failed to update";
            Languages.Add(en);
            // FRENCH
            String[] fr = new String[1024];
            fr[NAME] = "Français";

            fr[MENU_FILE] = "Fichier";
            fr[MENU_EXIT] = "Quitter";
            fr[MENU_LANGUAGE] = "Langue";
            fr[AUTOMATIC] = "Automatique";

            fr[IDENTIFICATION] = "Identification";
            fr[PHONE1] = "Téléphone 1";
            fr[PHONE2] = "Téléphone 2";

            fr[CONFIGURATION] = "Configuration";
            fr[READ] = "Lire";
            fr[WRITE] = "Ecrire";
            fr[CLEAR] = "Effacer";

            fr[ERROR_NO_PORT] = "Erreur, aucun port série détecté. Connecter un RT100v8, puis le mettre en marche ...";
            fr[ERROR] = "Erreur";
            fr[ERROR_NO_TRANSPONDER] = "Aucune puce trouvée";
            fr[ERROR_BAD_APPLICATION] = "Mauvaise application chargée dans le lecteur";
            fr[ERROR_NO_READER] = "Aucun lecteur détecté";
            fr[FOUND_IN_MEMORY] = "Puce trouvée dans la mémoire du lecteur";
            fr[BAD_VALUE] = "Mauvaise valeur";
            fr[SUCCESS] = "Succès";
            fr[PRELOAD] = "Aucune puce trouvée. Voulez vous charger les données dans la mémoire du lecteur ?";
            fr[CONFIRMATION] = "Confirmation";
            fr[READY_TO_WRITE] = "Le lecteur est prêt pour écrire, vous pouvez le déconnecter si besoin";
            fr[WRITE_PHONES] = "Ecrire Téléphones 1 + 2";

            fr[BT_OFF] = "Aucun module bluetooth trouvé";
            fr[BT_OK] = "Périphérique ajouté avec succès !";
            fr[BT_PAIRING_ERROR] = "Appairage impossible";
            fr[BT_ALREADY_PAIRED] = "Ce périphérique est déjà appairé";

            fr[APP_UPDATING] = "Mise à jour du lecteur RT100-V8 ...";
            fr[APP_UPDATED] = "Le lecteur a été mis à jour, merci de scanner à nouveau";
            fr[APP_UPDATE_ERROR] = "Echec de la mise à jour";

            Languages.Add(fr);


            // Spanish / Español
            String[] spanish = new String[1024];
            spanish[NAME] = "Español";

            spanish[MENU_FILE] = "Archivo";
            spanish[MENU_EXIT] = "Salir";
            spanish[MENU_LANGUAGE] = "Lengua";
            spanish[AUTOMATIC] = "Automático";

            spanish[IDENTIFICATION] = "Identificación";
            spanish[PHONE1] = "Teléfono 1";
            spanish[PHONE2] = "Teléfono 2";

            spanish[CONFIGURATION] = "Configuración";
            spanish[READ] = "Leer";
            spanish[WRITE] = "Escribir";
            spanish[CLEAR] = "Borrar";

            spanish[ERROR_NO_PORT] = "Error, ningun puerto serie detectado.Conectar el lector RT100v8 y luego encenderlo.";
            spanish[ERROR] = "Error";
            spanish[ERROR_NO_TRANSPONDER] = "Ningun chip encontrado";
            spanish[ERROR_BAD_APPLICATION] = "Mala aplicacion cargada en el lector";
            spanish[ERROR_NO_READER] = "Ningun lectore encontrado";
            spanish[FOUND_IN_MEMORY] = "Chip encontrado en la memoria del lector";
            spanish[BAD_VALUE] = "Valor incorrecto";
            spanish[SUCCESS] = "Excito";
            spanish[PRELOAD] = "Ningun chip encontrado.Quiere usted cargar los datos en la memoria del lector ?";
            spanish[CONFIRMATION] = "Confirmar";
            spanish[READY_TO_WRITE] = "El lector esta listo para escribir,usted puede desconectarlo si lo desea";
            spanish[WRITE_PHONES] = "Escribir Teléfonos 1 + 2";

            spanish[BT_OFF] = "Ningún módulo bluetooth encontró";
            spanish[BT_OK] = "Dispositivo emparejado con éxito";
            spanish[BT_PAIRING_ERROR] = "Emparejamiento error";
            spanish[BT_ALREADY_PAIRED] = "Este dispositivo ya está emparejado";

            spanish[APP_UPDATING] = "Actualización del RT100-V8 lector ...";
            spanish[APP_UPDATED] = "Lector ha sido actualizado";
            spanish[APP_UPDATE_ERROR] = "Error al actualizar";


            Languages.Add(spanish);

        }

        /// <summary>
        /// Any index outside 1 to Count-1, including 0, selects English. Example: 2 selects
        /// Spanish, 5 falls back to 0.
        /// </summary>
        public static void setLanguage(int index)
        {
            if (index > 0 && index < Languages.Count)
                selected = index;
            else
                selected = 0;
        }

        /// <summary>
        /// No bounds check: an index of 1024 or more throws, and an unassigned slot returns null.
        /// </summary>
        public static String get(int index)
        {
            return Languages[selected][index];
        }

        /// <summary>
        /// Names come back in registration order, so a name's position is the index to pass to
        /// setLanguage.
        /// </summary>
        public static String[] getNames()
        {
            String[] names = new String[Languages.Count];
            for (int c = 0; c < Languages.Count; c++)
            {
                names[c] = Languages[c][NAME];
            }
            return names;
        }

    }
}
