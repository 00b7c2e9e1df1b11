/*
 * Holds the PLC link settings that both transports read: addresses and ports, the protocol,
 * per-node FINS word addresses and per-node CIP tag names. Instances come from GetInstanceByFile,
 * which loads the XML file or, when there is none, creates defaults and writes them to that path.
 * The four address and port properties raise change notifications only when the value actually
 * changes, which serves data binding in the settings control. Clone gives an edited copy its own
 * node entries, so the original stays untouched until the copy is saved.
 */
using System;
using Zallavo.MCD.Common;
using System.IO;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// 检测点位地址参数
    /// </summary>
    public class FinsCommunicationAddr
    {
        /// <summary>
        /// 点位名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 触发时地址
        /// </summary>
        public int TrigAddr;

        /// <summary>
        /// 有效信号时地址
        /// </summary>
        public int ValidTrigAddr;

        /// <summary>
        /// 转出数据地址
        /// </summary>
        public int TransportAddr;
        /// <summary>
        /// 检测结果数据地址
        /// </summary>
        public int ResultAddr;


    }

    /// <summary>
    /// 检测点位地址参数
    /// </summary>
    public class CIPCommunicationTag
    {
        /// <summary>
        /// 点位名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 触发tag
        /// </summary>
        public string TrigTag;
        /// <summary>
        /// 有效信号tag
        /// </summary>
        public string ValidTag;

        /// <summary>
        /// 转出数据tag
        /// </summary>
        public string TransportTag;
        /// <summary>
        /// 检测结果数据tag
        /// </summary>
        public string ResultTag;
        /// <summary>
        /// Read by CIPCommunication.SetPCStatus for entries 0 and 1.
        /// </summary>
        public string SoftStatusTag;
    }

    /// <summary>
    /// 通讯配置信息
    /// </summary>
    public class CommunicationSetting : NotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// 声明支持的通讯协议类型
        /// </summary>
        public string SupportCommunicationFormatString;
        /// <summary>
        /// 通讯协议类型
        /// </summary>
        public CommunicationFormat CommunicationFormat;

        /// <summary>
        /// 最大检测点位数量
        /// </summary>
        public static int InspectionNodesMax = 10;
        /// <summary>
        /// 检测点位数量
        /// </summary>
        public static int InspectionNodeCount;

        #region 系统通讯参数
        /// <summary>
        /// PLC IP地址
        /// </summary>
        private String _PLCIp;
        /// <summary>
        /// PLC 端口
        /// </summary>
        private Int32 _PLCPort;
        /// <summary>
        /// 本地 IP
        /// </summary>
        private String _LocalIP;
        /// <summary>
        /// 本地端口
        /// </summary>
        private Int32 _LocalPort;
        #endregion

        #region FINS通讯参数

        /// <summary>
        /// Fins协议软件状态地址
        /// </summary>
        public int FinsSoftStatusAddr;
        /// <summary>
        /// Fins协议点位集合
        /// </summary>
        public FinsCommunicationAddr[] FinsTrigAddrs;

        /// <summary>
        /// CIP协议软件状态Tag
        /// </summary>
        public string CIPSoftStatusTag;
        /// <summary>
        /// CIP协议点位集合
        /// </summary>
        public CIPCommunicationTag[] CIPTrigTags;
        #endregion

        #region Property
        /// <summary>
        /// PLC IP地址
        /// </summary>
        public String PLCIP
        {
            get
            {
                return _PLCIp;
            }
            set
            {
                // An equal value returns early, so assigning the same address again raises no
                // notification.
                if (_PLCIp == value)
                    return;
                _PLCIp = value;
                this.OnPropertyChanged("PLCIP");
            }
        }
        /// <summary>
        /// PLC 端口
        /// </summary>
        public Int32 PLCPort
        {
            get
            {
                return _PLCPort;
            }
            set
            {
                if (_PLCPort == value)
                    return;
                _PLCPort = value;
                this.OnPropertyChanged("PLCPort");
            }
        }

        /// <summary>
        /// 本地 IP
        /// </summary>
        public String LocalIP
        {
            get
            {
                return _LocalIP;
            }
            set
            {
                if (_LocalIP == value)
                    return;
                _LocalIP = value;
                this.OnPropertyChanged("LocalIP");
            }
        }
        /// <summary>
        /// 本地端口
        /// </summary>
        public Int32 LocalPort
        {
            get
            {
                return _LocalPort;
            }
            set
            {
                if (_LocalPort == value)
                    return;
                _LocalPort = value;
                this.OnPropertyChanged("LocalPort");
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 获取配置文件的客户端配置
        /// </summary>
        /// <param name="settingFile">配置参数文件</param>
        public static CommunicationSetting GetInstanceByFile(string settingFile)
        {
            // Stays null when the file is missing, which leads to the default branch below.
            CommunicationSetting communicationSetting = null;
            try
            {
                if (File.Exists(settingFile))
                {
                    //读取本地xml配置
                    communicationSetting = SerializeXml<CommunicationSetting>.ReadXML(settingFile);
                }
            }
            catch (Exception ex)
            {
                // A file that exists but cannot be read is reported and left as it is.
                throw new InvalidDataException("Cannot read the settings file " + settingFile, ex);
            }

            //本地没有配置则新建
            if (communicationSetting == null)
            {
                // A new default file is written where there is none.
                communicationSetting = new CommunicationSetting();
                // Also overwrites settingFile when it existed but read back as null; an error
                // while writing is thrown as is, not wrapped.
                SerializeXml<CommunicationSetting>.WriteXML(communicationSetting, settingFile);
            }

            return communicationSetting;
        }

        /// <summary>
        /// 禁用构造函数
        /// </summary>
        private CommunicationSetting()
        {
            // Collects every CommunicationFormat name with a comma after each, so the string ends
            // with a comma.
            SupportCommunicationFormatString = "";
            for (int i = 0; i < Enum.GetNames(typeof(CommunicationFormat)).Length; i++)
            {
                SupportCommunicationFormatString += Enum.GetNames(typeof(CommunicationFormat))[i] + ",";
            }

            CommunicationFormat = CommunicationFormat.FinsUDP;
            PLCIP = "192.168.250.1";//PLC IP
            this.PLCPort = 2;
            this.LocalIP = "192.168.250.200";//服务器 IP
            this.LocalPort = 9602;//服务器 发送端口
            FinsSoftStatusAddr = 3000;
            CIPSoftStatusTag = @"A1_AOI_1.SoftStatus";
            // InspectionNodeCount is static, so every construction, including one made to write a
            // default file, resets it to 2 for all users.
            InspectionNodeCount = 2;
            // Both arrays are sized by the count just set, and the assignments below fill exactly
            // indexes 0 and 1.
            FinsTrigAddrs = new FinsCommunicationAddr[InspectionNodeCount];
            CIPTrigTags = new CIPCommunicationTag[InspectionNodeCount];

            for (int i = 0; i < FinsTrigAddrs.Length; i++)
            {
                FinsTrigAddrs[i] = new FinsCommunicationAddr();
                CIPTrigTags[i] = new CIPCommunicationTag();
            }

            // Default DM word addresses for two nodes; FinsCommunication casts each to UInt16, so
            // configured values must stay within 0 to 65535.
            FinsTrigAddrs[0].Name = "Trig1";
            FinsTrigAddrs[0].TrigAddr = 2500;
            FinsTrigAddrs[0].ValidTrigAddr = 2590;
            FinsTrigAddrs[0].TransportAddr = 2600;
            FinsTrigAddrs[0].ResultAddr = 2610;
            FinsTrigAddrs[1].Name = "Trig2";
            FinsTrigAddrs[1].TrigAddr = 2800;
            FinsTrigAddrs[1].ValidTrigAddr = 2890;
            FinsTrigAddrs[1].TransportAddr = 2900;
            FinsTrigAddrs[1].ResultAddr = 2910;

            CIPTrigTags[0].Name = "Trig1";
            CIPTrigTags[0].TrigTag = "Trig1";
            CIPTrigTags[0].ValidTag ="Valid1";
            CIPTrigTags[0].TransportTag = "Transport1";
            CIPTrigTags[0].ResultTag = "Result1";
            CIPTrigTags[0].SoftStatusTag = "SoftStatusTag1";

            CIPTrigTags[1].Name = "Trig2";
            CIPTrigTags[1].TrigTag = "Trig2";
            CIPTrigTags[1].ValidTag = "Valid2";
            CIPTrigTags[1].TransportTag = "Transport2";
            CIPTrigTags[1].ResultTag = "Result2";
            CIPTrigTags[1].SoftStatusTag = "SoftStatusTag2";


        }
        #endregion

        #region 相关函数
        /// <summary>
        /// 实例克隆
        /// </summary>
        /// <returns>复制实例</returns>
        public object Clone()
        {
            // The address and tag entries are copied too, so edits to the copy leave the original.
            CommunicationSetting clone = (CommunicationSetting)this.MemberwiseClone();
            // ConvertAll builds new entries field by field, so a field added to either entry class
            // must also be copied here or the clone drops it; a null array makes ConvertAll throw
            // ArgumentNullException.
            clone.FinsTrigAddrs = Array.ConvertAll(FinsTrigAddrs, a => new FinsCommunicationAddr { Name = a.Name, TrigAddr = a.TrigAddr,
                ValidTrigAddr = a.ValidTrigAddr, TransportAddr = a.TransportAddr, ResultAddr = a.ResultAddr });
            clone.CIPTrigTags = Array.ConvertAll(CIPTrigTags, t => new CIPCommunicationTag { Name = t.Name, TrigTag = t.TrigTag,
                ValidTag = t.ValidTag, TransportTag = t.TransportTag, ResultTag = t.ResultTag, SoftStatusTag = t.SoftStatusTag });
            return clone;
        }
        #endregion
    }
}
