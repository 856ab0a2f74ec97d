// Stand-in for the Cosmos portal's SOAP service (a sign-in service that can't be had here).
// It answers validarUsuario only, for the users in usuarios.xml: the user's codigo when login and
// password match, codigo 0 otherwise. Start: dotnet run --project stubs/CosmosPortal
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

var config = XElement.Load(Path.Combine(AppContext.BaseDirectory, "usuarios.xml"));
var listener = new HttpListener();
listener.Prefixes.Add((string)config.Attribute("url"));
listener.Start();
Console.WriteLine("Cosmos portal stand-in listening on " + (string)config.Attribute("url"));

while (true)
{
    var context = listener.GetContext();
    try
    {
        var envelope = XElement.Load(context.Request.InputStream);
        var pedido = envelope.Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
        if (context.Request.Headers["SOAPAction"]?.Trim('"') != "http://tempuri.org/IMobile_integracao/validarUsuario")
        {
            Responder(context, 500, Falha("Operação não disponível neste stand-in."));
            continue;
        }
        string login = pedido.Descendants().FirstOrDefault(e => e.Name.LocalName == "codigo")?.Value;
        string senha = pedido.Descendants().FirstOrDefault(e => e.Name.LocalName == "senha")?.Value;
        var usuario = config.Elements("usuario").FirstOrDefault(u => (string)u.Attribute("login") == login && (string)u.Attribute("senha") == senha);
        string codigo = usuario == null ? "0" : (string)usuario.Attribute("codigo");
        string nome = usuario == null ? "" : (string)usuario.Attribute("nome");
        Console.WriteLine("validarUsuario(" + login + "): codigo " + codigo);
        // The answer's wrapper is named after the request's (Mono's WCF client names it after the Async method).
        string operacao = pedido.Name.LocalName;
        Responder(context, 200,
            "<" + operacao + "Response xmlns=\"http://tempuri.org/\"><" + operacao + "Result xmlns:a=\"http://schemas.datacontract.org/2004/07/cosmos_protected_classes\">" +
            "<a:codigo>" + codigo + "</a:codigo><a:nome>" + SecurityElement.Escape(nome) + "</a:nome></" + operacao + "Result></" + operacao + "Response>");
    }
    catch (Exception ex)
    {
        Responder(context, 500, Falha(ex.Message));
    }
}

static string Falha(string mensagem) =>
    "<s:Fault><faultcode>s:Client</faultcode><faultstring>" + SecurityElement.Escape(mensagem) + "</faultstring></s:Fault>";

static void Responder(HttpListenerContext context, int status, string corpo)
{
    byte[] dados = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + corpo + "</s:Body></s:Envelope>");
    context.Response.StatusCode = status;
    context.Response.ContentType = "text/xml; charset=utf-8";
    context.Response.OutputStream.Write(dados, 0, dados.Length);
    context.Response.Close();
}
