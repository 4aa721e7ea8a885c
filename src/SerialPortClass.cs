/*
 * Wraps one serial port whose name and baud rate are fixed at construction. After a failed open or
 * close, it replaces the SerialPort object with a fresh one that keeps the same NewLine, RtsEnable
 * and DataReceived handler. SendMsg opens the port on demand, writes fixed eight-byte frames for
 * "open" and "invalidateCard", and closes the port afterwards. SendMsgAsyn runs SendMsg on a new
 * thread under sendLock, so frames from concurrent callers do not interleave. ClosePort
 * coordinates with other code through the public Listening and Closing flags.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Configuration;

namespace brasalio
{
    public class SerialPortClass
    {
        #region 属性

        /// <summary>
        /// The underlying object can be replaced after an open or close failure, so callers should
        /// read this property again instead of keeping the instance.
        /// </summary>
        public SerialPort CommPort
        {
            get { return comm; }
        }

        #endregion

        #region 变量

        private SerialPort comm = new SerialPort();

        private StringBuilder Builder = new StringBuilder(); // 字符串缓冲区，用于数据的转换

        #endregion

        #region 全局变量

        private string accessPort = "";

        private string accessPortBaudrate = "";

        private SerialDataReceivedEventHandler dataReceived = null;

        /// <summary>
        /// Shared by every thread from SendMsgAsyn, so only one command sequence runs at a time.
        /// </summary>
        private readonly object sendLock = new object();

        #endregion

        #region 其他变量

        public bool Listening = false; // 串口是否正在监听

        public bool Closing = false; // 串口是否正在关闭

        #endregion

        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region 构造函数

        /// <summary>
        /// SerialPort串口初始化
        /// </summary>
        /// <param name="aPort"></param>
        /// <param name="aPortBaudrate"></param>
        /// <param name="callback"></param>
        public SerialPortClass(string aPort, string aPortBaudrate, SerialDataReceivedEventHandler callback)
        {
            accessPort = aPort;
            accessPortBaudrate = aPortBaudrate;

            dataReceived = callback;

            comm.NewLine = "\r\n";
            comm.RtsEnable = true;
            comm.DataReceived += dataReceived;
        }

        #endregion

        #region 串口操作

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool OpenPort(out string msg)
        {
            // Calling this on an already open port succeeds without touching it.
            if (comm.IsOpen)
            {
                msg = "";
                return true;
            }
            else
            {
                try
                {
                    Closing = false;
                    comm.PortName = accessPort;
                    comm.BaudRate = int.Parse(accessPortBaudrate);
                    comm.Open();
                }
                catch (Exception err)
                {
                    // Replaces the port and reattaches the handler. PortName and BaudRate are set
                    // again on the next OpenPort, so they need no copying here.
                    comm = new SerialPort() { NewLine = comm.NewLine, RtsEnable = comm.RtsEnable };
                    comm.DataReceived += dataReceived;
                    msg = err.Message;                    
                    logger.Info("打开串口失败:" + err.Message);
                    return false;
                }
                msg = "";
                return true;
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool ClosePort(out string msg)
        {
            if (!comm.IsOpen)
            {
                msg = "";
                return true;
            }
            else
            {
                // Closing is set first, and then Windows messages are pumped until Listening is
                // false, so the close returns only after the flag clears.
                Closing = true;
                while (Listening) Application.DoEvents();
                try
                {
                    comm.Close();
                }
                catch (Exception err)
                {
                    msg = err.Message;
                    comm = new SerialPort() { NewLine = comm.NewLine, RtsEnable = comm.RtsEnable };
                    comm.DataReceived += dataReceived;
                    logger.Info("关闭串口失败:" + err.Message);
                    return false;
                }
                msg = "";
                return true;
            }
        }

        public void SendMsgAsyn(string msg)
        {
            // Each call starts a new thread and returns at once, and sends wait on sendLock in
            // whatever order the threads acquire it.
            Thread thread = new Thread(command => { lock (sendLock) SendMsg(command); });
            thread.Start(msg);
        }

        /// <summary>
        /// 发送串口命令
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public void SendMsg(object msg)
        {
            string str = "";
            //判断是否打开
            if (!comm.IsOpen)
                OpenPort(out str);
            if (comm.IsOpen)
            {
                try
                {
                    byte[] commandBytes;
                    // A command other than the two handled here writes nothing and leaves the port
                    // open.
                    if (msg.ToString() == "open")
                    {
                        commandBytes = new byte[8];
                        commandBytes[0] = 0xfe;
                        commandBytes[1] = 0xff;
                        commandBytes[2] = 0x80;
                        commandBytes[3] = 0x01;
                        commandBytes[4] = 0x00;
                        commandBytes[5] = 0x00;
                        commandBytes[6] = 0x00;
                        commandBytes[7] = 0xab;
                        comm.Write(commandBytes, 0, 8);
                        // The port is closed after each command, so the next send opens it again.
                        ClosePort(out str);
                    }
                    else if(msg.ToString() == "invalidateCard")
                    {
                        int failureInterval = 0;
                        // failureInterval is in milliseconds from appSettings, with 1000 when it
                        // is missing or non-numeric; three frames then take about three seconds.
                        if (!int.TryParse(ConfigurationManager.AppSettings["failureInterval"], out failureInterval))
                            failureInterval = 1000;
                        for (int i = 0; i < 3;i++ )
                        {
                            commandBytes = new byte[8];
                            commandBytes[0] = 0xfe;
                            commandBytes[1] = 0xff;
                            commandBytes[2] = 0x81;
                            commandBytes[3] = 0x01;
                            commandBytes[4] = 0x00;
                            commandBytes[5] = 0x00;
                            commandBytes[6] = 0x00;
                            commandBytes[7] = 0xab;
                            comm.Write(commandBytes, 0, 8);

                            Thread.Sleep(failureInterval);
                        }
                        ClosePort(out str);
                    }
                }
                catch (Exception err)
                {
                    // On a write failure, the error is logged and the port is closed.
                    logger.Info("发送串口命令失败:"+err.Message);
                    ClosePort(out str);
                }
            }
        }

        #endregion
        
    }
}
