using System;
using System.Threading;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    /// <summary>
    /// 有可能系统发出多个请求, 则过滤掉 interval时间内的请求, 避免过渡渲染 或 获取 多个数据模型而导致内存压力过大。
    /// 处理逻辑: 根据用户操作所引起的 请求 通常拆分为2步
    ///           1. 如果系统发出 小于间隔时间 的请求时, 仅仅挂起 当前请求, 而不做任何数据处理, CanStart函数返回 False;
    ///           2. 如果系统等待 间隔时间后, 仍没有收到新的请求, 告知 请求者可以完成其最后一次请求, 发起数据模型处理, CanStart函数返回 True
    /// 实现分析: 挂起处理是利用 Task的Delay函数 , 如果间隔时间内有 系统发出的取消请求, 引用会收到 `Task canceled` 信号,从而结束现有任务, 终止  等间隔时间的 `System` 对象, 提高性能
    /// 
    /// 简单举例:
    /// 如果系统一秒发起次考虑请求, 则前3秒 后 2秒的请求不予处理, 第5次请求需要处理。其输出对应结果是 false  false false false  true 。 其中1到4次请求为被挂起的请求，而最后一次请求，已经发出, 无其它请求信号
    /// </summary>
    internal class Throttle
    {
        /// <summary>
        /// 上次有效请求时间, 单位是 毫秒
        /// </summary>
        private int _lastQueryTickCount;

        /// <summary>
        /// 2次请求的间隔时间, 单位是 毫秒
        /// </summary>
        private int _interval;

        /// <summary>
        /// 2次间隔取消信号
        /// </summary>
        private CancellationTokenSource _ctsSDS;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="interval">2次请求的间隔时间, 单位是 毫秒</param>
        public Throttle(int interval)
        {
            // Interval is in milliseconds and is compared against Environment.TickCount
            // differences.
            _interval = interval;
        }

        /// <summary>
        /// 判断是否可以发出历史记录请求
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CanStart()
        {
            //取消前一个 等canStart 间隔时间的请求, 相当于 `取消 前一次 trackpoint 的请求`
            if (_ctsSDS != null)
            {
                // Cancelling the pending wait makes that earlier caller's CanStart return false,
                // so only the newest request in a burst proceeds.
                _ctsSDS.Cancel();
            }

            //系统自身的时间基准
            var currentTickCount = Environment.TickCount;

            // 无话可说, 直接返回可以发出请求的状态
            if (currentTickCount - _lastQueryTickCount > _interval)
            {
                // A request arriving more than an interval after the last one passes at once
                // without waiting.
                _lastQueryTickCount = currentTickCount;

                return true;
            }
            //将要处于被挂起请求的 请求时间点
            _lastQueryTickCount = currentTickCount;

            //创建新的 取消信号
            using (var cts = new CancellationTokenSource())
            {
                // Published so the next call can cancel this wait; cleared in finally only if a
                // newer call has not already replaced it.
                _ctsSDS = cts;

                //Token 是一个结构, 但是不能为其赋值, 其值已经在 构造函数中初始化
                var token = cts.Token;

                try
                {
                    //token 是监视两次请求之间是否有效的 信号源
                    await Task.Delay(_interval, token);
                }
                catch (OperationCanceledException)
                {//前一次任务被取消, 则不发送请求
                    return false;
                }
                finally
                {
                    //取消或完成, 则清空 取消信号
                    if (_ctsSDS == cts)
                    {
                        _ctsSDS = null;
                    }
                }

                //经过间隔时间后, 没有收到新的请求(取消操作), 则发送请求
                return true;
            }
        }
    }
}
