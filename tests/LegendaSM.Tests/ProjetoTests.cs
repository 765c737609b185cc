/*
 * Tests Projeto. A new project holds three built-in programmings in a fixed order and starts
 * clean. An XML round trip keeps the messages, the selected programming and the checked flags, and
 * the project reads back clean. ValidarDados accepts complete input and gathers every problem into
 * one exception message.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using LegendaSM;
using LegendaSM.Services;
using Xunit;

public class ProjetoTests
{
    /// <summary>
    /// Creates the message through the factory and sets only its text, which is all these tests
    /// read.
    /// </summary>
    static Mensagem NovaMensagem(string texto)
    {
        Mensagem msg = Mensagem.CreateObject();
        msg.Texto = texto;
        return msg;
    }

    [Fact]
    public void NovoProjeto_TemAsProgramacoesEmbutidasEmOrdem()
    {
        Projeto projeto = Projeto.CreateObject();

        Assert.Equal(new[] { "Autoconfiança", "Prosperidade", "Saúde" }, projeto.Programacoes.Select(o => o.Title));
        Assert.All(projeto.Programacoes, o => Assert.NotEmpty(o.Mensagens));
        Assert.Equal("Eu confio em mim", projeto.Programacoes[0].Mensagens[0].Texto);
        Assert.False(projeto.IsDirty);
    }

    [Fact]
    public void AbrirProjeto_DevolveOQueFoiSalvo()
    {
        Projeto projeto = Projeto.CreateObject();
        projeto.Mensagens.Add(NovaMensagem("Sou capaz"));
        projeto.SelectedProgramacao = projeto.Programacoes[1];
        projeto.SelectedProgramacao.Mensagens[0].Ticada = true;

        StringWriter writer = new StringWriter();
        new XmlSerializer(typeof(Projeto)).Serialize(writer, projeto);
        Projeto lido = new CustomXmlSerializer(typeof(Projeto)).Deserialize(XmlReader.Create(new StringReader(writer.ToString()))) as Projeto;

        Assert.Equal("Sou capaz", lido.Mensagens.Single().Texto);
        Assert.Equal(new[] { "Autoconfiança", "Prosperidade", "Saúde" }, lido.Programacoes.Select(o => o.Title));
        // Same rather than Equal: after reading, the selection must be the very object held in the
        // list, not an equal copy.
        Assert.Same(lido.SelectedProgramacao, lido.Programacoes[1]);
        Assert.True(lido.SelectedProgramacao.Mensagens[0].Ticada);
        Assert.False(lido.IsDirty);
    }

    [Fact]
    public void ValidarDados_AceitaProjetoCompletoERecusaOIncompleto()
    {
        string video = Path.GetTempFileName();
        Projeto projeto = Projeto.CreateObject();
        projeto.VideoFileName = video;
        projeto.Mensagens.Add(NovaMensagem("Sou capaz"));
        // With 30 minutes the interval check passes; the empty project at the end lacks this and
        // fails that check.
        projeto.Minutos = 30;
        projeto.ValidarDados();

        // Making the message duration one more than the interval is enough to break that single
        // rule.
        projeto.DuracaoDasMensagens = projeto.IntervaloEntreMensagens + 1;
        ValidationException erro = Assert.Throws<ValidationException>(() => projeto.ValidarDados());
        Assert.Contains("Duração das mensagens não pode ser maior que o intervalo entre elas.", erro.Message);

        // Renaming the file to .srt shows that a subtitle file needs no duration, since projetoSrt
        // sets no minutes yet still validates.
        string legenda = Path.ChangeExtension(video, ".srt");
        File.Move(video, legenda);
        Projeto projetoSrt = Projeto.CreateObject();
        projetoSrt.VideoFileName = legenda;
        projetoSrt.Mensagens.Add(NovaMensagem("Sou capaz"));
        projetoSrt.ValidarDados();

        // A blank project breaks four rules at once, and all four appear in the one message.
        erro = Assert.Throws<ValidationException>(() => Projeto.CreateObject().ValidarDados());
        Assert.Contains("arquivo do vídeo ou legenda está ausente", erro.Message);
        Assert.Contains("Ao menos uma mensagem", erro.Message);
        Assert.Contains("Faltando informar a duração do vídeo.", erro.Message);
        Assert.Contains("Intervalo entre mensagens não pode ser maior que o tempo do vídeo.", erro.Message);
        File.Delete(legenda);
    }
}
