Console.WriteLine(typeof(Npgsql.NpgsqlConnection).Assembly.FullName);
