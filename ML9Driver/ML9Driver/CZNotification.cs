/*
 * Keeps one process-wide static list of name and callback pairs. Add appends a pair each time it
 * is called, so the same name can be registered more than once. Post invokes every callback
 * registered under a name with the given object, and RemoveAll or Clear drop entries.
 */
using System;
using System.Collections.Generic;

namespace ML9Driver
{
    public class CZNotification
    {
        //通知对象列表
        private static List<CZNoti> notifications = new List<CZNoti>();

        //添加监听者
        public static void Add(String name, Action<dynamic> action) 
        {
            // Action<dynamic> and Action<object> are the same runtime type, so the callback is
            // stored as it was passed.
            notifications.Add(new CZNoti(name,action));
        }

        //移除监听者
        public static int RemoveAll(String name) 
        {
            return notifications.RemoveAll(item => item.Name.Equals(name));
        }

        //移除所有监听者
        public static void Clear() 
        {
            notifications.Clear();
        }

        //发送通知
        public static void Post(String name, object obj)
        {
            // FindAll takes a copy first, so a callback that adds or removes listeners does not
            // change the list being iterated. Name matching is ordinal and case-sensitive.
            List<CZNoti> lists = notifications.FindAll(item => item.Name.Equals(name));
            foreach (CZNoti item in lists) 
            {
                Action<object> CallBack = item.CallBack;
                CallBack?.Invoke(obj);
            }
        }

        private class CZNoti
        {
            public String Name { get; private set; }

            public Action<object> CallBack { get; private set; }

            public CZNoti(String name, Action<object> action) 
            {
                Name = name;
                CallBack = action;
            }
        }

    }
}
