/*
 * Keeps one MySQL connection in a static field shared by every instance and builds parameterised
 * SELECT queries against it. OpenSql opens the connection from the host, port, user, password and
 * database fields, which come from environment variables with fallbacks or from the five-argument
 * constructor. The Select overloads insert the table, column and operator strings straight into
 * the SQL text and bind each condition value as @p0, @p1 and so on, then QuerySet fills a DataSet.
 * OpenSql must have succeeded before any Select.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using UnityEngine;
using UnityEngine.Events;

public class MySqlAcces : Singleton<MySqlAcces>
{
    /// <summary>
    /// Static, so opening from one instance replaces the connection for all of them, and CloseSql
    /// from any instance closes it for all.
    /// </summary>
    static MySqlConnection mySqlConnection;

    private readonly string host = Environment.GetEnvironmentVariable("MYSQL_HOST") ?? "db.example";
    private readonly string port = Environment.GetEnvironmentVariable("MYSQL_PORT") ?? "3306";
    private readonly string userName = Environment.GetEnvironmentVariable("MYSQL_USER") ?? "DB_USER";
    private readonly string password = Environment.GetEnvironmentVariable("MYSQL_PASSWORD") ?? "DB_PASSWORD";
    private readonly string databaseName = Environment.GetEnvironmentVariable("MYSQL_DATABASE") ?? "DB_NAME";

    /// <summary>
    /// Keeps the environment or fallback settings and does not connect; OpenSql must be called
    /// separately.
    /// </summary>
    public MySqlAcces()
    {

    }

    /// <summary>
    /// Replaces all five settings with the arguments and connects at once; the bool from OpenSql is
    /// dropped, so callers check IsOpen.
    /// </summary>
    public MySqlAcces(string _host, string _port, string _userName, string _password, string _databaseName)
    {
        this.host = _host;
        this.port = _port;
        this.userName = _userName;
        this.password = _password;
        this.databaseName = _databaseName;
        OpenSql();
    }

    /// <summary>
    /// Returns true only when Open succeeds. If Open fails, the new unopened connection has already
    /// replaced the previous one, and the error is only logged.
    /// </summary>
    public bool OpenSql()
    {
        bool _value = false;
        try
        {
            string connectionString = string.Format("Database={0};Data Source={1};User Id={2};Password={3};Port={4}", this.databaseName, this.host, this.userName, this.password, this.port);
            mySqlConnection = new MySqlConnection(connectionString);
            mySqlConnection.Open();
            _value = true;
        }
        catch (Exception _er)
        {
            _value = false;
            Debug.Log("服务器连接失败，请重新检查MySql服务是否打开。" + _er.Message.ToString());
        }
        return _value;
    }

    /// <summary>关闭数据库连接
    /// </summary>
    public void CloseSql()
    {
        // With no connection this does nothing, so a second call has no effect.
        if (mySqlConnection != null)
        {
            mySqlConnection.Close();
            mySqlConnection.Dispose();
            mySqlConnection = null;
        }
    }

    /// <summary> 得到查询数据集
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="items">要查询的列头名</param>
    /// <param name="whereColumnName">条件列头名</param>
    /// <param name="operation">条件操作符</param>
    /// <param name="value">条件值</param>
    /// <returns>dataSet</returns>
    public DataSet Select(string tableName, string[] items, string[] whereColumnName, string[] operation, string[] value)
    {//条件数、条件操作符、条件值数 必须一致
        // The three condition arrays must have equal length and hold at least one condition, since
        // index 0 is read without a check; items must also be non-empty.
        if (whereColumnName.Length != operation.Length ||
            operation.Length != value.Length)
            throw new Exception("输入不正确：要查询的条件、条件操作符、条件值 的数量不一致！");

        //目的：指定查询的列头名
        string sqlString = "Select " + items[0];
        // Example: items {"id","name"}, conditions {"age","city"} with operators {">","="} build
        // "Select id,name FROM t WHERE age > @p0 and city = @p1".
        for (int i = 1; i < items.Length; i++)
        {
            sqlString += "," + items[i];
        }
        //目的：设置表名与第一个条件
        sqlString += " FROM " + tableName + " WHERE " + whereColumnName[0] + " " + operation[0] + " @p0";

        //将剩余的条件用and连接
        for (int i = 1; i < whereColumnName.Length; i++)
        {
            sqlString += " and " + whereColumnName[i] + " " + operation[i] + " @p" + i;
        }
        // QuerySet binds value[i] to @pi, so value must follow the same order as whereColumnName.
        return QuerySet(sqlString, value);
    }


    /// <summary> 得到查询数据集
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="whereColumnName">条件列头名</param>
    /// <param name="operation">条件操作符</param>
    /// <param name="value">条件值</param>
    /// <returns>dataSet</returns>
    public DataSet Select(string tableName, string[] whereColumnName, string[] operation, string[] value)
    {//条件数、条件操作符、条件值数 必须一致
        if (whereColumnName.Length != operation.Length ||
            operation.Length != value.Length)
        {
            throw new Exception("输入不正确：要查询的条件、条件操作符、条件值 的数量不一致！");
        }

        //目的：指定查询的列头名
        string sqlString = "Select *";

        //目的：设置表名与第一个条件
        sqlString += " FROM " + tableName + " WHERE " + whereColumnName[0] + " " + operation[0] + " @p0";

        //将剩余的条件用and连接
        for (int i = 1; i < whereColumnName.Length; i++)
        {
            sqlString += " and " + whereColumnName[i] + " " + operation[i] + " @p" + i;
        }
        return QuerySet(sqlString, value);
    }

    /// <summary> 得到查询数据集
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <param name="whereColumnName">条件列头名</param>
    /// <param name="operation">条件操作符</param>
    /// <param name="value">条件值</param>
    /// <param name="rowCount">返回查询结果行数</param>
    /// <returns>dataSet</returns>
    public DataSet Select(string tableName, string[] whereColumnName, string[] operation, string[] value, int rowCount)
    {//条件数、条件操作符、条件值数 必须一致
        if (whereColumnName.Length != operation.Length ||
            operation.Length != value.Length)
        {
            throw new Exception("输入不正确：要查询的条件、条件操作符、条件值 的数量不一致！");
        }

        //目的：指定查询的列头名
        string sqlString = "Select *";

        //目的：设置表名与第一个条件
        sqlString += " FROM " + tableName + " WHERE " + whereColumnName[0] + " " + operation[0] + " @p0";

        //将剩余的条件用and连接
        for (int i = 1; i < whereColumnName.Length; i++)
        {
            sqlString += " and " + whereColumnName[i] + " " + operation[i] + " @p" + i;
        }
        // rowCount is appended as text: a rowCount of 5 adds "LIMIT 5", returning at most five
        // rows.
        sqlString += " LIMIT " + rowCount;
        return QuerySet(sqlString, value);
    }
    /// <summary> 得到查询数据集
    /// </summary>
    /// <param name="tableName">表名</param>
    /// <returns>dataSet</returns>
    public DataSet Select(string tableName)
    {
        // No WHERE clause and no parameters, so every row of the table is returned.
        string sqlString = "Select * from " + tableName;
        return QuerySet(sqlString);
    }

    /// <summary>执行SQL语句，返回打包好的数据集
    /// </summary>
    /// <param name="sqlString"></param>
    /// <param name="values"></param>
    /// <returns></returns>
    private DataSet QuerySet(string sqlString, string[] values = null)
    {
        // Returns null instead of throwing when the connection exists but is not open. If OpenSql
        // was never called, mySqlConnection is null and this line throws NullReferenceException.
        if (mySqlConnection.State == ConnectionState.Open)
        {
            DataSet dataSet = new DataSet();
            try
            {
                MySqlDataAdapter adapter = new MySqlDataAdapter(sqlString, mySqlConnection);
                if (values != null)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Each value is bound as a string under "@p" followed by its index.
                        adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                }
                adapter.Fill(dataSet);
            }
            catch (Exception er)
            {
                // The new exception carries the SQL text and the original message, but not the
                // original exception as its inner exception.
                throw new Exception("SQL:" + sqlString + "\n" + er.Message.ToString());
            }
            return dataSet;
        }
        return null;
    }

    /// <summary>
    /// 判断数据库是否联通
    /// </summary>
    public bool IsOpen()
    {
        if (mySqlConnection == null)
        {
            return false;
        }
        return mySqlConnection.State == ConnectionState.Open;
    }
}
